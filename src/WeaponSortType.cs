namespace Jalsato.Service.Noraneco
{
	/// <summary>
	/// Values are stable integers and may be stored or compared, so renumbering changes existing
	/// selections.
	/// </summary>
	public enum WeaponSortType
	{
		Level = 0,
		Rarity = 1,
		Category = 2,
		Id = 3,
		Attack = 4,
		Defense = 5,
		Critical = 6,
		SkillNum = 7,
		TimeStamp = 8,
		Deck = 9,
		Tutorial = 10,
		// The sort menus' names: the same sort as the member each equals.
		GetOrder = TimeStamp,
		Type = Category,
		// A sort that has no key of its own here.
		Color = 11,
	}
}
