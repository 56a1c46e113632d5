/*
 * Wraps one CombatUnit, given to the constructor, as event data.
 */
using System;

namespace LorroRa
{
	public class CombatUnitCreatedEventArgs : EventArgs
	{
		/// <summary>
		/// A public field, so handlers can also reassign it.
		/// </summary>
		public CombatUnit CombatUnit;

		public CombatUnitCreatedEventArgs(CombatUnit combatUnit)
		{
			CombatUnit = combatUnit;
		}
	}
}
