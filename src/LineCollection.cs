/*
 * Stores the lines of a text in fixed-size chunks of Line structs and describes a subset of them
 * with one bit per line number, so filtered views share the line storage of the collection they
 * came from. The reader constructor builds the full collection, and the two filtering constructors
 * reuse its chunks with a new membership mask. Line numbers are 1-based. Navigation works on a
 * lazily built, sorted array of member line numbers and wraps around at both ends, while a static
 * counter tracks how many lines carry any marker.
 */
namespace TextAnalysisTool.NET
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;

    internal sealed class LineCollection
    {
        public LineCollection()
        {
            m_lineChunks = new List<Line[]>();
            m_members = new BitArray(0, false);
        }
        public LineCollection(TextReader reader)
        {
            m_lineChunks = new List<Line[]>();
            var lines = new Line[LINE_CHUNK_SIZE];
            m_lineChunks.Add(lines);
            int indexWithinChunk = 1;
            int maxLineLength = 0;
            string text = reader.ReadLine();
            while (text != null)
            {
                // Start the next chunk if this one is full
                if (lines.Length <= indexWithinChunk)
                {
                    lines = new Line[LINE_CHUNK_SIZE];
                    m_lineChunks.Add(lines);
                    indexWithinChunk = 0;
                }

                // Read the string and remember the maximum length of any line
                maxLineLength = Math.Max(
                    maxLineLength,
                    lines[indexWithinChunk].Initialize(text));

                // Prepare for the next line
                indexWithinChunk++;
                text = reader.ReadLine();
            }

            // numLines includes slot 0, so the mask has one bit per number from 0 up and the real
            // line count is one less; three lines give indexWithinChunk 4, numLines 4 and
            // m_linesInChunks 3, while an empty reader gives 1 and 0.
            var numLines = (m_lineChunks.Count - 1) * LINE_CHUNK_SIZE + indexWithinChunk;
            m_members = new BitArray(numLines, true);
            m_linesInChunks = numLines - 1;
            m_linesInCollection = m_linesInChunks;
            m_maxDisplayWidth = Line.DisplayWidthFromLineLength(m_linesInChunks, maxLineLength);
        }
        public LineCollection(LineCollection originalLines, Filter filter)
        {
            // The chunk list is shared by reference, so marks or refreshed lengths set through
            // this view are seen through the original and the reverse.
            m_lineChunks = originalLines.m_lineChunks;
            m_linesInChunks = originalLines.m_linesInChunks;
            m_members = new BitArray(originalLines.m_members.Length);
            // Only bits 1..m_linesInChunks are tested, bit 0 stays false, and m_linesInCollection
            // counts the accepted lines.
            for (int i = 1; i <= m_linesInChunks; i++)
            {
                if (filter.Accepts(originalLines, i))
                {
                    m_members[i] = true;
                    m_linesInCollection++;
                }
            }
            m_maxDisplayWidth = -1;
        }
        public LineCollection(LineCollection originalLines, IEnumerable filters)
        {
            m_lineChunks = originalLines.m_lineChunks;
            m_linesInChunks = originalLines.m_linesInChunks;
            m_members = new BitArray(originalLines.m_members.Length);
            var allExclusions = new BitArray(m_members.Length);
            var anyInclusions = false;
            var anyExclusions = false;
            // Disabled filters are skipped; each enabled filter's FilteredLines mask is merged
            // with BitArray.Or, which throws unless both masks have the same length.
            foreach (Filter filter in filters)
            {
                if (filter.Enabled)
                {
                    if (filter.Excluding)
                    {
                        allExclusions.Or(filter.FilteredLines.m_members);
                        anyExclusions = true;
                    }
                    else
                    {
                        m_members.Or(filter.FilteredLines.m_members);
                        anyInclusions = true;
                    }
                }
            }
            if (anyInclusions || anyExclusions)
            {
                if (!anyInclusions)
                {
                    // Only exclusions, so start from all lines
                    m_members.SetAll(true);
                }

                if (anyExclusions)
                {
                    // And'ing with the not of the exclusions removes unwanted lines
                    m_members.And(allExclusions.Not());
                }

                int maxLineLength = 0;
                // Counting starts at 1, so bit 0, which SetAll may have set, never adds to the
                // count or the width.
                for (int i = 1; i <= m_linesInChunks; i++)
                {
                    if (m_members[i])
                    {
                        m_linesInCollection += 1;
                        maxLineLength = Math.Max(
                            maxLineLength,
                            m_lineChunks[i / LINE_CHUNK_SIZE][i % LINE_CHUNK_SIZE].Length);
                    }
                }
                m_maxDisplayWidth = Line.DisplayWidthFromLineLength(m_linesInChunks, maxLineLength);
            }
            else
            {
                // With no enabled filter, the view reuses the original's mask, count and width
                // instead of building its own.
                m_members = originalLines.m_members;
                m_linesInCollection = originalLines.m_linesInCollection;
                m_maxDisplayWidth = originalLines.m_maxDisplayWidth;
            }
        }
        public int Count
        {
            get { return m_linesInCollection; }
        }
        public int MaxDisplayWidth
        {
            get { return m_maxDisplayWidth; }
        }
        public bool IsLineNumberValid(int number)
        {
            return 1 <= number && number <= m_linesInChunks;
        }
        public bool IsLineNumberInCollection(int number)
        {
            // The number < m_members.Count test keeps the indexer in range, and any
            // ArgumentOutOfRangeException that still occurs is reported as not in the collection.
            try
            {
                return IsLineNumberValid(number)
                    && number < m_members.Count
                    && m_members[number];
            }
            catch (ArgumentOutOfRangeException)
            {
                return false;
            }
        }
        public string GetLineText(int lineNumber)
        {
            return m_lineChunks[lineNumber / LINE_CHUNK_SIZE][lineNumber % LINE_CHUNK_SIZE].Text;
        }
        public string GetLineDisplayString(int lineNumber, int numberDigits, bool includeMarkers)
        {
            return m_lineChunks[lineNumber / LINE_CHUNK_SIZE][lineNumber % LINE_CHUNK_SIZE].ToString(lineNumber, numberDigits, includeMarkers);
        }
        public string GetLineMetaDataString(int lineNumber, int numberDigits, bool includeMarkers)
        {
            return m_lineChunks[lineNumber / LINE_CHUNK_SIZE][lineNumber % LINE_CHUNK_SIZE].GetMetadata(lineNumber, numberDigits, includeMarkers);
        }
        public bool IsLineMarkedBy(int lineNumber, int marker)
        {
            return m_lineChunks[lineNumber / LINE_CHUNK_SIZE][lineNumber % LINE_CHUNK_SIZE].MarkedBy(marker);
        }
        public void LineToggleMark(int lineNumber, int marker)
        {
            // The Line is reached through the array element itself, so ToggleMark changes the
            // stored struct and not a copy; comparing MarkedByAny before and after changes
            // m_markedLines only when a line goes from unmarked to marked or back.
            var prevMarkedByAny = m_lineChunks[lineNumber / LINE_CHUNK_SIZE][lineNumber % LINE_CHUNK_SIZE].MarkedByAny;
            m_lineChunks[lineNumber / LINE_CHUNK_SIZE][lineNumber % LINE_CHUNK_SIZE].ToggleMark(marker);
            var nowMarkedByAny = m_lineChunks[lineNumber / LINE_CHUNK_SIZE][lineNumber % LINE_CHUNK_SIZE].MarkedByAny;
            if (!prevMarkedByAny && nowMarkedByAny)
                m_markedLines++;
            else if (prevMarkedByAny && !nowMarkedByAny)
                m_markedLines--;
        }
        /// <summary>
        /// m_markedLines is static, so the count spans every collection and is cleared only by
        /// ResetMarkersInUse.
        /// </summary>
        public static bool MarkersInUse
        {
            get { return m_markedLines > 0; }
        }
        public static void ResetMarkersInUse()
        {
            m_markedLines = 0;
        }
        public int[] LineNumbersInCollection
        {
            get
            {
                // Built once and cached: bits are scanned from 1 until m_linesInCollection members
                // are found, so the array is ascending and fit for Array.BinarySearch.
                if (m_lineNumbersInCollection == null)
                {
                    m_lineNumbersInCollection = new int[m_linesInCollection];
                    int countSet = 0;
                    int candidate = 1;
                    while (countSet < m_linesInCollection)
                    {
                        if (m_members[candidate])
                        {
                            m_lineNumbersInCollection[countSet] = candidate;
                            countSet++;
                        }

                        candidate++;
                    }
                }

                return m_lineNumbersInCollection;
            }
        }
        public void GetNextLineNumberInCollection(int number, out int previousLineNumber, out int nextLineNumber)
        {
            // A found number has neighbours at index - 1 and index + 1; otherwise the complement
            // of the result is the insertion point, whose preceding entry is previous and whose
            // own entry is next. Both wrap modulo m_linesInCollection: with members [2, 5, 9], 5
            // gives 2 and 9, 6 gives 5 and 9, and 10 gives 9 and 2. An empty collection makes the
            // modulo throw DivideByZeroException.
            int nextBiasOffset = 1;
            int searchHint = Array.BinarySearch(LineNumbersInCollection, number);
            if (searchHint < 0)
            {
                searchHint = ~searchHint;
                nextBiasOffset = 0;
            }
            int previousIndex = (searchHint - 1 + m_linesInCollection) % m_linesInCollection;
            int nextIndex = (searchHint + nextBiasOffset) % m_linesInCollection;
            previousLineNumber = LineNumbersInCollection[previousIndex];
            nextLineNumber = LineNumbersInCollection[nextIndex];
        }
        public int GetNextMatchingLineNumberInCollection(int number, Filter find, bool reverse)
        {
            var matchingLineNumber = -1;

            int previousLineNumber;
            int nextLineNumber;
            GetNextLineNumberInCollection(number, out previousLineNumber, out nextLineNumber);

            // The walk starts at the neighbour in the search direction and circles the member
            // array, so number itself, if a member, is tested last; -1 means a full round found no
            // match.
            int startIndex = GetIndexOfLineNumber(reverse ? previousLineNumber : nextLineNumber);
            int currIndex = startIndex;
            int step = reverse ? -1 : 1;

            find.InitializeAccepts();
            do
            {
                // XOR with Excluding makes an excluding filter stop at lines it does not accept.
                if (find.Accepts(this, LineNumbersInCollection[currIndex]) ^ find.Excluding)
                {
                    matchingLineNumber = LineNumbersInCollection[currIndex];
                    break;
                }

                currIndex = (currIndex + step + m_linesInCollection) % m_linesInCollection;
            } while (currIndex != startIndex);
            find.UninitializeAccepts();

            return matchingLineNumber;
        }
        public int GetNearestLineNumberInCollection(int number)
        {
            var nearestNumber = number;
            if (!IsLineNumberInCollection(number))
            {
                int previousLineNumber;
                int nextLineNumber;
                GetNextLineNumberInCollection(number, out previousLineNumber, out nextLineNumber);

                // Ties go to the previous line, and wrapped neighbours count: with members [2, 9],
                // 5 gives 2 (distance 3 against 4), 10 gives 9 and 0 gives 2.
                nearestNumber = Math.Abs(previousLineNumber - number) <= Math.Abs(nextLineNumber - number)
                    ? previousLineNumber
                    : nextLineNumber;
            }
            return nearestNumber;
        }
        public int GetIndexOfLineNumber(int number)
        {
            return Array.BinarySearch(LineNumbersInCollection, number);
        }
        public void RefreshLinesLength()
        {
            // Recomputes each line's tab count from the current Settings.TabSize; since the chunks
            // are shared, other collections see the new Line lengths but keep their own
            // m_maxDisplayWidth.
            var maxLineLength = 0;
            for (var i = 1; i <= m_linesInChunks; i++)
            {
                maxLineLength = Math.Max(maxLineLength, m_lineChunks[i / LINE_CHUNK_SIZE][i % LINE_CHUNK_SIZE].RefreshLength());
            }
            m_maxDisplayWidth = Line.DisplayWidthFromLineLength(m_linesInChunks, maxLineLength);
        }

        public const int maxMark = 8;
        private const int LINE_BITS_PER_CHUNK = 14;
        private const int LINE_CHUNK_SIZE = 1 << LINE_BITS_PER_CHUNK;

        private readonly List<Line[]> m_lineChunks;
        private readonly int m_linesInChunks;
        private readonly int m_linesInCollection;
        private readonly BitArray m_members;

        private int m_maxDisplayWidth;

        private int[] m_lineNumbersInCollection;

        private static long m_markedLines;

        internal struct Line
        {
            public int Initialize(string text)
            {
                Text = text;
                return RefreshLength();
            }
            public int RefreshLength()
            {
                // When TabSize is 1 a tab adds no width, so counting is skipped and the count
                // stays zero.
                NumberOfTabs = Settings.TabSize == 1 ? 0 : Text.Count('\t');
                return this.Length;
            }
            public string Text { get; private set; }
            public int Length
            {
                // Each tab counts as TabSize characters, matching the expansion in ToString; with
                // TabSize 4, a three-character text holding one tab has Length 3 + 1 * 3 = 6.
                get { return Text.Length + NumberOfTabs * (Settings.TabSize - 1); }
            }
            private int NumberOfTabs { get; set; }
            public bool MarkedByAny
            {
                get { return m_marks > 0; }
            }
            public bool MarkedBy(int i)
            {
                // Marker i, from 0 to 7, is bit i of m_marks; ToggleMark flips that bit, so a
                // second toggle clears it.
                return (1 << i & m_marks) != 0;
            }
            public void ToggleMark(int i)
            {
                m_marks ^= (byte)(1 << i);
            }
            // Returns the number of chars written.
            private int WritePaddedLineNumberToCharArray(int lineNumber, int numberDigits, char[] output)
            {
                // Right-aligns lineNumber in numberDigits characters, writing digits from the
                // right: for 42 and 5 digits, lenDiff is 3 and the result is three spaces and then
                // "42". lineNumber is expected to be at least 1 and to fit in numberDigits.
                var lineNumberLength = (int)Math.Floor(Math.Log10(lineNumber)) + 1;
                var lenDiff = numberDigits - lineNumberLength;

                int i;
                for (i = 0; i < lenDiff; i++) output[i] = ' ';
                for (; i < numberDigits; i++)
                {
                    var digitIndex = lenDiff + numberDigits - i - 1;
                    output[digitIndex] = (char)('0' + lineNumber % 10);
                    lineNumber /= 10;
                }

                return i;
            }
            // Returns the index after the last char written.
            // Each marker maps to a char in 1..8.
            private int WriteMarkersToCharArray(char[] output, int startIndex)
            {
                // With m_marks 0b00000101 the eight characters are "1.3.....".
                byte mask = 0x01;
                for (int markerValue = 0; markerValue < LineCollection.maxMark; markerValue++)
                {
                    output[startIndex] = (mask & m_marks) != 0 ? (char)('1' + markerValue) : '.';
                    startIndex++;
                    mask <<= 1;
                }
                return startIndex;
            }
            public string GetMetadata(int lineNumber, int numberDigits, bool includeMarkers)
            {
                var nextPosition = 0;
                // Exactly numberDigits characters, plus one space and eight marker characters when
                // markers are wanted; 4 digits with markers give 13 characters.
                var output = new char[numberDigits + (includeMarkers ? 1 + LineCollection.maxMark : 0)];
                nextPosition = WritePaddedLineNumberToCharArray(lineNumber, numberDigits, output);
                if (includeMarkers)
                {
                    output[nextPosition] = ' ';
                    nextPosition++;
                    nextPosition = WriteMarkersToCharArray(output, nextPosition);
                }

                return new string(output);
            }
            public string ToString(int lineNumber, int numberDigits, bool includeMarkers)
            {
                bool includeLineNumber = 0 < numberDigits;

                var totalDescriptorLength = (numberDigits
                    + (includeLineNumber ? 1 : 0)
                    + (includeMarkers ? 1 + LineCollection.maxMark : 0));

                var totalLength = totalDescriptorLength + Length;
                // stringBuffer is a static scratch array shared by every Line; it only grows, and
                // new string copies the written part out so the next call can reuse it.
                if (stringBuffer.Length < totalLength)
                {
                    var newSize = Math.Max(1, totalLength);
                    stringBuffer = new char[newSize];
                }

                int j = 0;
                if (includeLineNumber)
                {
                    j = WritePaddedLineNumberToCharArray(lineNumber, numberDigits, stringBuffer);
                    stringBuffer[j++] = ' ';
                }

                if (includeMarkers)
                {
                    j = WriteMarkersToCharArray(stringBuffer, j);
                    stringBuffer[j++] = ' ';
                }

                for (int i = 0; i < Text.Length; i++)
                {
                    char c = Text[i];
                    switch (c)
                    {
                        case '\t':
                            c = ' ';
                            // A tab becomes TabSize spaces: TabSize - 1 here and one more written
                            // below as c.
                            for (int k = 0; k < Settings.TabSize - 1; k++)
                            {
                                stringBuffer[j] = c;
                                j++;
                            }
                            break;
                        case '\u0084':
                            c = '\uFFFD';
                            break;
                    }
                    stringBuffer[j] = c;
                    j++;
                }

                return new string(stringBuffer, 0, j);
            }

            public static int DisplayWidthFromLineLength(int maxLineNumber, int maxLineLength)
            {
                // Counts decimal digits, at least one even for 0; 1234 lines with a longest line
                // of 80 give 4 + 1 + 8 + 1 + 80 = 94, matching the number, space, markers, space
                // and text layout of ToString.
                int numberDigits = 0;
                do
                {
                    numberDigits++;
                    maxLineNumber /= 10;
                }
                while (0 < maxLineNumber);

                return numberDigits + 1 + maxMark + 1 + maxLineLength;
            }

            private static char[] stringBuffer = new char[0];

            private byte m_marks;
        }

    }
}
