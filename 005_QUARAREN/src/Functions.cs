/*
 * Evaluates sums of Factor*X^Exponent terms at a given X, in float or double precision, and
 * formats them as text. Each struct holds a list of factor/exponent pairs. GetYValue adds up the
 * terms in list order, and ToString joins them with plus signs. A default-constructed struct has a
 * null list, which GetYValue treats as the zero function.
 */
using System;
using System.Collections.Generic;

namespace QUARAREN
{
    /// <summary>
    /// Represents a function with single precision values, in the form
    /// A0*X + A1*X^1 + A2*X^2 ...
    /// </summary>
    public struct SimpleSingleFunction
    {
        /// <summary>
        /// The list is stored by reference, so copies of this struct and the caller that built the
        /// list all see the same elements.
        /// </summary>
        public List<FunctionElement> Elements;

        public struct FunctionElement
        {
            public float Factor;
            public float Exponent;
        }

        public SimpleSingleFunction(List<FunctionElement> elements)
        {
            Elements = elements;
        }

        /// <summary>
        /// Returns the Y-Value of the curve for a given X-Value
        /// </summary>
        /// <param name="xValue">X-Value</param>
        /// <returns>Y-Value</returns>
        public float GetYValue(float xValue)
        {
            float result = 0;
            if (Elements != null)
            {
                foreach (FunctionElement fo in Elements)
                {
                    // A zero exponent adds Factor*X rather than Factor, matching the A0*X first
                    // term in the summary.
                    if (fo.Exponent != 0)
                        result += fo.Factor * Pow(xValue, fo.Exponent);
                    else
                        result += fo.Factor * xValue;
                }
            }
            return result;
        }

        float Pow(float base_, float exponent)
        {
            float result = 1;
            // For a positive exponent the loop runs ceil(exponent) times, so an exponent of 2.5
            // runs i=0,1,2 and yields base^3. A zero or negative exponent leaves result at 1.
            for (int i = 0; i < exponent; i++)
            {
                result *= base_;
            }
            return result;
        }

        public override string ToString()
        {
            // For a struct, base.ToString() gives its type name, which becomes the prefix before
            // the quoted terms.
            string result = base.ToString() + ": \"";
            // first starts false and is set after the first term, so " + " goes only between
            // terms. For example, factors 2 and 3 with exponents 1 and 2 give "2X^1 + 3X^2" inside
            // the quotes.
            bool first = false;
            foreach (FunctionElement fo in Elements)
            {
                if (first) result += " + ";
                else first = true;
                result += fo.Factor.ToString() + "X^" + fo.Exponent.ToString();
            }
            return result + "\"";
        }
    }
	
    /// <summary>
    /// Represents a function with double precision values, in the form
    /// A0*X + A1*X^1 + A2*X^2 ...
    /// </summary>
    public struct SimpleDoubleFunction
    {
        public List<FunctionElement> Elements;

        public struct FunctionElement
        {
            public double Factor;
            public double Exponent;
        }

        public SimpleDoubleFunction(List<FunctionElement> elements)
        {
            Elements = elements;
        }

        /// <summary>
        /// Returns the Y-Value of the curve for a given X-Value
        /// </summary>
        /// <param name="xValue">X-Value</param>
        /// <returns>Y-Value</returns>
        public double GetYValue(double xValue)
        {
            double result = 0;
            if (Elements != null)
            {
                foreach (FunctionElement fo in Elements)
                {
                    // Unlike the float version, Math.Pow uses fractional and negative exponents as
                    // given, without a repeated-multiply loop.
                    if (fo.Exponent != 0)
                        result += fo.Factor * Math.Pow(xValue, fo.Exponent);
                    else
                        result += fo.Factor * xValue;
                }
            }
            return result;
        }

        public override string ToString()
        {
            string result = base.ToString() + ": \"";
            bool first = false;
            foreach (FunctionElement fo in Elements)
            {
                if (first) result += " + ";
                else first = true;
                result += fo.Factor.ToString() + "X^" + fo.Exponent.ToString();
            }
            return result + "\"";
        }
    }
}
