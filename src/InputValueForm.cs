using System;

namespace FarseerPhysics.HelloWorld
{
    /// <summary>
    /// Asks the player for a value. There are no forms in the game's process, so it asks on the
    /// console, and the game waits while it asks.
    /// </summary>
    public class InputValueForm
    {
        /// <summary>
        /// Returns the line typed, the default value for an empty line, or null when the input
        /// has ended (cancelled).
        /// </summary>
        public string ShowModal(string title, string prompt, string defaultValue)
        {
            Console.WriteLine(title);
            Console.Write("{0} [{1}] ", prompt, defaultValue);

            string value = Console.ReadLine();
            if (value == null)
                return null;

            return value.Length == 0 ? defaultValue : value;
        }
    }
}
