// Stand-in for the Bannerlord game's text widgets and renderer: a widget word-wraps its value at
// its width in characters, left to right, and the mesh generator "draws" the lines top to bottom
// into a list that can be read back.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace TaleWorlds.TwoDimension
{
    public class TextOutput
    {
        private readonly List<string> _tokensWithLines = new List<string>();

        /// <summary>The stand-in draws no glyphs, so the scale changes nothing.</summary>
        public TextOutput(float scale)
        {
        }

        public int LineCount => _tokensWithLines.Count;

        public IReadOnlyList<string> Lines => _tokensWithLines;

        /// <summary>Breaks each paragraph of text at the last space that keeps a line within width.</summary>
        public void Wrap(string text, int width)
        {
            foreach (string paragraph in (text ?? "").Split('\n'))
            {
                string line = "";
                foreach (string word in paragraph.Split(' '))
                {
                    if (line.Length > 0 && line.Length + 1 + word.Length > width)
                    {
                        _tokensWithLines.Add(line);
                        line = word;
                    }
                    else
                    {
                        line = line.Length > 0 ? line + " " + word : word;
                    }
                }
                _tokensWithLines.Add(line);
            }
        }
    }

    public class TextMeshGenerator
    {
        public IReadOnlyList<string> Lines { get; private set; } = new string[0];

        public void Refresh(TextOutput textOutput)
        {
            Lines = textOutput.Lines.ToArray();
        }
    }

    public class Text
    {
        private readonly int _width;

        public Text(int width)
        {
            _width = width;
        }

        public string Value { get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        public TextMeshGenerator MeshGenerator { get; } = new TextMeshGenerator();

        /// <summary>
        /// Lays Value out and draws it. The output lands in a local after the fourth, stored with
        /// stloc.s, and reaches the generator through callvirt Refresh, as in the game.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RecalculateTextMesh(float scale)
        {
            string value = Value;
            int width = _width;
            bool empty = string.IsNullOrEmpty(value);
            TextMeshGenerator generator = MeshGenerator;
            TextOutput textOutput = new TextOutput(scale);
            if (!empty)
            {
                textOutput.Wrap(value, width);
            }
            generator.Refresh(textOutput);
        }
    }

    public class RichText
    {
        private readonly int _width;

        public RichText(int width)
        {
            _width = width;
        }

        public string Value { get; [MethodImpl(MethodImplOptions.NoInlining)] set; }

        public TextOutput TextOutput { get; private set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CalculateTextOutput()
        {
            TextOutput = new TextOutput(1f);
            TextOutput.Wrap(Value, _width);
        }
    }
}
