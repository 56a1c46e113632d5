/*
 * Holds three keyed stores, one each for int, float and string values, marked serializable so they
 * can be written out together.
 */
using System;
using System.Collections.Generic;

namespace LorroRa
{
    [Serializable]
    public class PlayerPrefData
    {
        public Dictionary<string, int>    SavedInt    = new Dictionary<string, int>();
        public Dictionary<string, float>  SavedFloat  = new Dictionary<string, float>();
        public Dictionary<string, string> SavedString = new Dictionary<string, string>();
    }
}
