/*
 * Holds three string values and three boolean flags for stashing, passed together as one value.
 */
namespace LorroRa
{
	public struct StashParameters
	{
		public string Equipment { get; set; }
		public string Backpack { get; set; }
		public string Money { get; set; }
		public bool ShouldKeepKeys { get; set; }
		public bool ShouldKeepSpiritItems { get; set; }
		public bool IsNotWillingly { get; set; }
	}
}
