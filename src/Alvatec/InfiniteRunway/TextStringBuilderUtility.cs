/*
 * Converts between a flat character index in a StringBuilder and line and column positions, where
 * each '\n' ends a line. TryGetLine scans forward counting newlines, while LineStart finds a
 * line's first index so that InsertIntoLine and ReplaceInLine can edit by line and column.
 */
using System.Text;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// Addresses the characters of a multi-line text by line and column.
    /// </summary>
    public static class TextStringBuilderUtility
    {
        /// <summary>
        /// The line (counted from 0) and column of a character index; false past the end.
        /// </summary>
        public static bool TryGetLine(StringBuilder text, int index, out int line, out int lineIndex)
        {
            line = 0;
            lineIndex = 0;
            // An index equal to Length is accepted: it is the position just after the last
            // character.
            if (index < 0 || index > text.Length)
                return false;
            for (int i = 0; i < index; i++)
            {
                if (text[i] == '\n')
                {
                    line++;
                    lineIndex = 0;
                }
                else
                    lineIndex++;
            }
            return true;
        }

        public static void InsertIntoLine(StringBuilder text, int line, int lineIndex, char c)
        {
            text.Insert(LineStart(text, line) + lineIndex, c);
        }

        public static void ReplaceInLine(StringBuilder text, int line, int lineIndex, char c)
        {
            text[LineStart(text, line) + lineIndex] = c;
        }

        private static int LineStart(StringBuilder text, int line)
        {
            int start = 0;
            for (int i = 0; i < text.Length && line > 0; i++)
            {
                if (text[i] == '\n')
                {
                    line--;
                    start = i + 1;
                }
            }
            return start;
        }
    }
}
