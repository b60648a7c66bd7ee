// Stand-in for the standard assets' TimedObjectDestructor (headless player): destroys its GameObject timeOut seconds after it wakes, unless the component is removed first.
using UnityEngine;

public class TimedObjectDestructor : MonoBehaviour
{
    public float timeOut = 1f;
    public bool detachChildren;

    float m_DestroyAt = float.MaxValue;

    void Awake()
    {
        m_DestroyAt = Time.time + timeOut;
    }

    void Update()
    {
        if (Time.time < m_DestroyAt) return;
        m_DestroyAt = float.MaxValue;
        if (detachChildren)
            while (transform.childCount > 0) transform.GetChild(0).parent = null;
        Destroy(gameObject);
    }
}
