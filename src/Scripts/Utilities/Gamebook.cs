/*
 * Wraps a story-state JSON string in a serializable class, empty by default.
 */
using System;

namespace LorroRa {
    [Serializable]
    public class GamebookState {
        public string storyStateJSON = "";

        public GamebookState() { }

        public GamebookState( string storyJSON ) {
            storyStateJSON = storyJSON;
        }
    }
}
