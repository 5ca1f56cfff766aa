namespace Tornelio.Shared
{
	public enum MealType
	{
		Breakfast = 0,
		Lunch = 1,
		Dinner = 2
	}
}
