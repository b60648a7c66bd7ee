using System.Collections.Generic;

/// <summary>
/// Orders achievement lists for display: by filter category, then subcategory, then id.
/// </summary>
public class AchievementComparer : IComparer<Achievement>
{
	public int Compare(Achievement x, Achievement y)
	{
		int c = x.filterCategory.CompareTo(y.filterCategory);
		if (c == 0) {
			c = x.filterSubcategory.CompareTo(y.filterSubcategory);
		}
		if (c == 0) {
			c = x.id.CompareTo(y.id);
		}
		return c;
	}
}
