/// <summary>
/// Comparison operator used in checks; GreaterThan is 0 and the default.
/// </summary>
public enum ComparisonType
{
	GreaterThan,
	GreaterEqual,
	LessThan,
	LessEqual,
	Equal,
	NotEqual
}
