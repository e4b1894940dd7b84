// Stand-in for System.Windows.Forms.MessageBox, which does not exist on the .NET that the game
// runs on: it writes the caption and the text to the console and returns.
namespace System.Windows.Forms
{
    public static class MessageBox
    {
        public static void Show(string text, string caption)
        {
            Console.WriteLine(caption);
            Console.WriteLine(text);
        }
    }
}
