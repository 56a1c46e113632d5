/*
 * Fixed read-only list of bracketed shortcut labels; trying to add or change entries throws.
 */
using System.Collections.Generic;

namespace LorroRa
{
    public static class ShortcutKeys
    {
        public static readonly IList<string> KEYS = new List<string> {"[S]", "[C]", "[I]", "[M]", "[Q]", "[P]", "[H]", "[F5]", "[F9]"}.AsReadOnly();
    }
}
