/*
 * Describes an alphabet as inclusive character-code ranges for upper- and lower-case letters plus
 * a letter count, used to test whether a character belongs to it. The defaults are the ranges
 * 65–90 and 97–122 with 26 letters, named en-ANSI. The factory switches to the ranges named
 * ru-Kirilica when the first character's code falls in 1040–1103.
 */
using System;

namespace FenveRex.Extentions.Common.Controls.SortGrids
{
    public class AlphabetInfo
    {
        private int _lettersStartingIndexLower = 97;
        private int _lettersEndingIndexLower = 122;
        private int _lettersStartingIndexUpper = 65;
        private int _lettersEndingIndexUpper = 90;
        private int _numberOfLetters = 26;

        private string _name = "en-ANSI";

        public AlphabetInfo()
        {
        }

        /// <summary>
        /// Only the first character decides. A null, empty or whitespace string, or a first
        /// character outside 1040–1103, returns the defaults. Example: a first character with code
        /// 1050 and one with code 1090 both give upper 1040–1071, lower 1072–1103 and 32 letters,
        /// because both branches set the same values.
        /// </summary>
        public static AlphabetInfo GetAlphabetInfoFromCharacter(string characters)
        {
            var alphabetInfo = new AlphabetInfo();

            try
            {

                
                if (!String.IsNullOrWhiteSpace(characters))
                {
                    if (characters[0] >= 1040 && characters[0] <= 1071)
                    {
                        alphabetInfo.LettersStartingIndexUpper = 1040;
                        alphabetInfo.LettersEndingIndexUpper = 1071;
                        alphabetInfo.LettersStartingIndexLower = 1072;
                        alphabetInfo.LettersEndingIndexLower = 1103;
                        alphabetInfo.NumberOfLetters = 32;
                        alphabetInfo._name = "ru-Kirilica";
                    }

                    if (characters[0] >= 1072 && characters[0] <= 1103)
                    {
                        alphabetInfo.LettersStartingIndexLower = 1072;
                        alphabetInfo.LettersEndingIndexLower = 1103;
                        alphabetInfo.LettersStartingIndexUpper = 1040;
                        alphabetInfo.LettersEndingIndexUpper = 1071;
                        alphabetInfo.NumberOfLetters = 32;
                        alphabetInfo._name = "ru-Kirilica";
                    }
                }
            }
            catch
            { }

            return alphabetInfo;
        }

        /// <summary>
        /// Inclusive check against the upper range: with the defaults, codes 65 and 90 pass while
        /// 64 and 91 fail. The comparison is by numeric char code, so culture casing rules play no
        /// part.
        /// </summary>
        public bool IsValidUpperLetter(char character)
        {
            if (character < LettersStartingIndexUpper
                ||
                character > LettersEndingIndexUpper)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same inclusive check against the lower range: 97–122 by default, or 1072–1103 after the
        /// switch.
        /// </summary>
        public bool IsValidLowerLetter(char character)
        {
            if (character < LettersStartingIndexLower
                ||
                character > LettersEndingIndexLower)
            {
                return false;
            }

            return true;
        }

        public int LettersStartingIndexLower
        {
            get
            {
                return _lettersStartingIndexLower;
            }
            set
            {
                _lettersStartingIndexLower = value;
            }
        }

        public int LettersEndingIndexLower
        {
            get
            {
                return _lettersEndingIndexLower;
            }
            set
            {
                _lettersEndingIndexLower = value;
            }
        }

        public int LettersStartingIndexUpper
        {
            get
            {
                return _lettersStartingIndexUpper;
            }
            set
            {
                _lettersStartingIndexUpper = value;
            }
        }

        public int LettersEndingIndexUpper
        {
            get
            {
                return _lettersEndingIndexUpper;
            }
            set
            {
                _lettersEndingIndexUpper = value;
            }
        }

        /// <summary>
        /// Set alongside the ranges, not computed from them. 26 equals the width of 65–90, and 32
        /// the width of 1040–1071.
        /// </summary>
        public int NumberOfLetters
        {
            get
            {
                return _numberOfLetters;
            }
            set
            {
                _numberOfLetters = value;
            }
        }
    }
}
