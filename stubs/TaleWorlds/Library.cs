// Stand-in for the Bannerlord game's message log: each message is written as a line on the
// console with its colour.
namespace TaleWorlds.Library
{
    public struct Color
    {
        private uint _value;

        public static Color FromUint(uint value) => new Color { _value = value };

        public override string ToString() => $"#{_value & 0xFFFFFF:X6}";
    }

    public class InformationMessage
    {
        public InformationMessage(string information, Color color)
        {
            Information = information;
            Color = color;
        }

        public string Information { get; }

        public Color Color { get; }
    }

    public static class InformationManager
    {
        public static void DisplayMessage(InformationMessage message)
        {
            System.Console.WriteLine($"[{message.Color}] {message.Information}");
        }
    }
}
