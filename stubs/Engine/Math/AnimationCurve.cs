// Stand-in for UnityEngine's AnimationCurve (headless player).
namespace UnityEngine
{
    // Only the straight-line curve the game creates; it is handed on, never evaluated.
    public class AnimationCurve
    {
        readonly float m_TimeStart, m_ValueStart, m_TimeEnd, m_ValueEnd;

        public AnimationCurve()
        {
        }

        AnimationCurve(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            m_TimeStart = timeStart;
            m_ValueStart = valueStart;
            m_TimeEnd = timeEnd;
            m_ValueEnd = valueEnd;
        }

        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(timeStart, valueStart, timeEnd, valueEnd);
        }
    }
}
