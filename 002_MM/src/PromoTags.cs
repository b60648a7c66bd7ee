/// <summary>
/// None is 5, so default(PromoTags) is Collectable, not None.
/// </summary>
public enum PromoTags
{
	Collectable,
	Limited,
	New,
	Premium,
	Special,
	None,
	BestValue,
	Price
}
