/*
 * A recursive-descent parser that evaluates while it reads. Each level handles one precedence tier
 * and calls the next, tighter one: Expression for + and -, Term for * / %, Power for ^, Unary for
 * signs, and Primary for brackets, texts, numbers, constants and function calls. All levels share
 * the text and a read position held in fields, and each Calculate call resets both. Values travel
 * as object, either a double or a string, and Number and AsText convert between them wherever an
 * operator needs one kind.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace FenveRex.Extentions.CalculateValue
{
    /// <summary>
    /// The formula engine of the calculate-value dialog: evaluates a formula text whose parameter
    /// names are already replaced by their values. Numbers use the invariant culture ("1.5");
    /// texts stand in double quotes. Operators: + - * / % ^ and brackets; + joins texts. The
    /// functions are those CommonForCalculateValue offers, the constants PI and E.
    /// </summary>
    public class JITCalculator
    {
        /// <summary>
        /// The parse state. Take, Expect and SkipSpaces move _position past spaces and matched
        /// characters.
        /// </summary>
        private string _text;
        private int _position;

        /// <summary>Returns a double, or a string where the formula joins texts.</summary>
        public object Calculate(string formula)
        {
            _text = formula ?? string.Empty;
            _position = 0;
            object result = Expression();
            // Only spaces may follow the top-level expression. For example, "1 2" stops after the
            // 1 and fails here with "Unexpected '2' at 3.", a 1-based position.
            SkipSpaces();
            if (_position < _text.Length)
                throw new FormatException("Unexpected '" + _text[_position] + "' at " + (_position + 1) + ".");
            return result;
        }

        private object Expression()
        {
            object left = Term();
            while (true)
            {
                // + joins the two sides when either is text, so "a"+1 gives "a1", and adds them
                // otherwise. - always converts both sides to numbers. The loop makes chains
                // left-associative, so 8-3-2 is (8-3)-2 = 3.
                if (Take('+'))
                {
                    object right = Term();
                    if (left is string || right is string)
                        left = AsText(left) + AsText(right);
                    else
                        left = (double)left + (double)right;
                }
                else if (Take('-'))
                    left = Number(left) - Number(Term());
                else
                    return left;
            }
        }

        private object Term()
        {
            object left = Power();
            while (true)
            {
                // Text operands are parsed as numbers, and 7%3 gives 1. Division by zero follows
                // double rules and gives infinity or NaN rather than an exception.
                if (Take('*'))
                    left = Number(left) * Number(Power());
                else if (Take('/'))
                    left = Number(left) / Number(Power());
                else if (Take('%'))
                    left = Number(left) % Number(Power());
                else
                    return left;
            }
        }

        private object Power()
        {
            object left = Unary();
            // The right side recurses into Power, so ^ groups to the right: 2^3^2 is 2^9 = 512. A
            // leading sign binds tighter than ^, so -2^2 reads as (-2)^2 = 4.
            if (Take('^'))
                return Math.Pow(Number(left), Number(Power()));
            return left;
        }

        private object Unary()
        {
            // Signs can nest, so --3 is 3. A sign always turns its operand into a number.
            if (Take('-'))
                return -Number(Unary());
            if (Take('+'))
                return Number(Unary());
            return Primary();
        }

        private object Primary()
        {
            SkipSpaces();
            if (_position >= _text.Length)
                throw new FormatException("The formula ends too early.");
            char c = _text[_position];
            // Take also skips spaces, but c was read after SkipSpaces, so it is the same character
            // Take tests.
            if (Take('('))
            {
                object value = Expression();
                Expect(')');
                return value;
            }
            if (c == '"')
            {
                // A text runs to the next quote. There is no escape, so a text cannot contain a
                // quote.
                int end = _text.IndexOf('"', _position + 1);
                if (end < 0)
                    throw new FormatException("A text has no closing quote.");
                string value = _text.Substring(_position + 1, end - _position - 1);
                _position = end + 1;
                return value;
            }
            // Digits and dots are taken greedily and then checked by double.Parse, so "1.2.3"
            // reaches Parse and throws there.
            if (char.IsDigit(c) || c == '.')
            {
                int start = _position;
                while (_position < _text.Length && (char.IsDigit(_text[_position]) || _text[_position] == '.'))
                    _position++;
                // An exponent part such as 1.5e-3 is read as well. A sign is taken only directly
                // after the e.
                if (_position < _text.Length && (_text[_position] == 'e' || _text[_position] == 'E'))
                {
                    _position++;
                    if (_position < _text.Length && (_text[_position] == '+' || _text[_position] == '-'))
                        _position++;
                    while (_position < _text.Length && char.IsDigit(_text[_position]))
                        _position++;
                }
                return double.Parse(_text.Substring(start, _position - start), NumberStyles.Float, CultureInfo.InvariantCulture);
            }
            if (char.IsLetter(c))
            {
                int start = _position;
                // A name starts with a letter and may continue with letters, digits and
                // underscores. Without a following bracket, it must be PI or E, in any case.
                while (_position < _text.Length && (char.IsLetterOrDigit(_text[_position]) || _text[_position] == '_'))
                    _position++;
                string name = _text.Substring(start, _position - start);
                if (!Take('('))
                    return Constant(name);
                // Arguments are comma-separated full expressions, each converted to a number.
                // Empty brackets give no arguments, which every function in the table rejects.
                var arguments = new List<double>();
                if (!Take(')'))
                {
                    do
                        arguments.Add(Number(Expression()));
                    while (Take(','));
                    Expect(')');
                }
                return Function(name, arguments);
            }
            throw new FormatException("Unexpected '" + c + "' at " + (_position + 1) + ".");
        }

        private static double Constant(string name)
        {
            switch (name.ToUpperInvariant())
            {
                case "PI": return Math.PI;
                case "E": return Math.E;
            }
            throw new FormatException("Unknown name " + name + ".");
        }

        private static double Function(string name, List<double> a)
        {
            switch (name.ToUpperInvariant())
            {
                case "ABS": Count(name, a, 1); return Math.Abs(a[0]);
                case "SQRT": Count(name, a, 1); return Math.Sqrt(a[0]);
                case "ROUND":
                    // ROUND rounds halves away from zero, so ROUND(2.5) is 3 and ROUND(-2.5) is
                    // -3. An optional second argument gives the number of decimals and is cut to
                    // an integer.
                    if (a.Count == 2) return Math.Round(a[0], (int)a[1], MidpointRounding.AwayFromZero);
                    Count(name, a, 1); return Math.Round(a[0], MidpointRounding.AwayFromZero);
                case "FLOOR": Count(name, a, 1); return Math.Floor(a[0]);
                case "CEILING": Count(name, a, 1); return Math.Ceiling(a[0]);
                case "MIN": Count(name, a, 2); return Math.Min(a[0], a[1]);
                case "MAX": Count(name, a, 2); return Math.Max(a[0], a[1]);
                case "POW": Count(name, a, 2); return Math.Pow(a[0], a[1]);
                case "SIN": Count(name, a, 1); return Math.Sin(a[0]);
                case "COS": Count(name, a, 1); return Math.Cos(a[0]);
                case "TAN": Count(name, a, 1); return Math.Tan(a[0]);
                case "ASIN": Count(name, a, 1); return Math.Asin(a[0]);
                case "ACOS": Count(name, a, 1); return Math.Acos(a[0]);
                case "ATAN": Count(name, a, 1); return Math.Atan(a[0]);
                case "LOG":
                    // With two arguments, the second is the base, so LOG(8,2) is 3. With one
                    // argument, LOG is the natural logarithm.
                    if (a.Count == 2) return Math.Log(a[0], a[1]);
                    Count(name, a, 1); return Math.Log(a[0]);
                case "LOG10": Count(name, a, 1); return Math.Log10(a[0]);
                case "EXP": Count(name, a, 1); return Math.Exp(a[0]);
            }
            throw new FormatException("Unknown function " + name + ".");
        }

        /// <summary>
        /// Requires an exact argument count. The message uses the function name as the user wrote
        /// it.
        /// </summary>
        private static void Count(string name, List<double> arguments, int count)
        {
            if (arguments.Count != count)
                throw new FormatException(name + " takes " + count + " argument(s).");
        }

        private static double Number(object value)
        {
            if (value is double)
                return (double)value;
            double number;
            // Strings are parsed as invariant numbers, so the text "2.5" works in arithmetic while
            // "abc" throws.
            if (double.TryParse((string)value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                return number;
            throw new FormatException("\"" + value + "\" is not a number.");
        }

        private static string AsText(object value)
        {
            // Numbers joined to text use the invariant format, so 0.5+"m" gives "0.5m".
            return value is double ? ((double)value).ToString(CultureInfo.InvariantCulture) : (string)value;
        }

        private bool Take(char c)
        {
            SkipSpaces();
            if (_position < _text.Length && _text[_position] == c)
            {
                _position++;
                return true;
            }
            return false;
        }

        private void Expect(char c)
        {
            // Reports the 1-based position where the expected character was missing.
            if (!Take(c))
                throw new FormatException("'" + c + "' expected at " + (_position + 1) + ".");
        }

        private void SkipSpaces()
        {
            while (_position < _text.Length && char.IsWhiteSpace(_text[_position]))
                _position++;
        }
    }
}
