using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Trigger.Utils
{
    /// <summary>
    /// Types text out as if decoding it: the shown part is followed by a cursor of scrambled
    /// glyphs standing for the next characters.
    /// </summary>
    [RequireComponent(typeof(Text))]
    public class DecodeController : MonoBehaviour
    {
        public float CharactersPerSecond = 60f;

        private const string Glyphs = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789#%&*+<>/";
        private const int CursorLength = 3;
        /// <summary>
        /// Width of a character as a share of the font size, for the cursor position.
        /// </summary>
        private const float CharacterWidth = 0.5f;

        private string _goalText = string.Empty;
        private float _shown;

        /// <summary>
        /// Starts decoding text from its first character.
        /// </summary>
        public void UpdateText(string text)
        {
            _goalText = text;
            _shown = 0f;
        }

        protected void Update()
        {
            if (_shown >= _goalText.Length)
            {
                return;
            }

            _shown = Mathf.Min(_goalText.Length, _shown + CharactersPerSecond * Time.deltaTime);
            var length = (int)_shown;
            GetComponent<Text>().text = _goalText.Substring(0, length) + GetCursorText(length, _goalText);
        }

        /// <summary>
        /// Scrambled glyphs for up to the next CursorLength characters of goalText after length
        /// characters; whitespace stays as it is. Empty once the text is all shown.
        /// </summary>
        public static string GetCursorText(int length, string goalText)
        {
            var cursor = new StringBuilder();
            for (var i = length; i < goalText.Length && i < length + CursorLength; i++)
            {
                cursor.Append(char.IsWhiteSpace(goalText[i]) ? goalText[i] : Glyphs[Random.Range(0, Glyphs.Length)]);
            }
            return cursor.ToString();
        }

        /// <summary>
        /// Where the character at index starts in text, from its font size and line spacing: x
        /// along its line, y at the top of its line (lineTop) or at its bottom. With relative the
        /// point is moved by the text's own anchored position, giving a position beside the text.
        /// </summary>
        public static Vector2 GetCursorPos(int index, Text text, bool relative, bool lineTop)
        {
            var content = text.text.Substring(0, Mathf.Min(index, text.text.Length));
            var lineStart = content.LastIndexOf('\n') + 1;
            var line = content.Length - content.Replace("\n", "").Length;
            var lineHeight = text.fontSize * text.lineSpacing;

            var pos = new Vector2((content.Length - lineStart) * text.fontSize * CharacterWidth,
                -(line + (lineTop ? 0 : 1)) * lineHeight);

            return relative ? pos + text.rectTransform.anchoredPosition : pos;
        }
    }
}
