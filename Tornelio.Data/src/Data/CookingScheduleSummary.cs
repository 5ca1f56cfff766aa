/*
 * Holds a count for one date and meal type, with no table mapping attributes.
 */
using System;
using Tornelio.Shared;

namespace Tornelio.Data
{
  public class CookingScheduleSummary
  {
    public DateTime Date { get; set; }

    public MealType Meal { get; set; }

    public int Count { get; set; }
  }
}
