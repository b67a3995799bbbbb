/*
 * Spells an amount in words for printing, using the Indian grouping into hundreds, thousands,
 * lakhs and crores; NumberToWords and Part call each other until each piece is under 100.
 */
using System;

namespace Elmefen.Services
{
    public class Util
    {
        private static readonly string[] Units = { "Zero", "One", "Two", "Three", "Four", "Five", "Six", "Seven", "Eight", "Nine", "Ten",
            "Eleven", "Twelve", "Thirteen", "Fourteen", "Fifteen", "Sixteen", "Seventeen", "Eighteen", "Nineteen" };
        private static readonly string[] Tens = { "", "", "Twenty", "Thirty", "Forty", "Fifty", "Sixty", "Seventy", "Eighty", "Ninety" };

        /// <summary>
        /// The amount ("1250.50", as printed) in words: rupees and, where not zero, paisa.
        /// </summary>
        public string ConvertToWords(string amount)
        {
            var value = decimal.Parse(amount);
            var rupees = (long)Math.Truncate(value);
            // Paisa are truncated, not rounded: 12.345 gives 34 paisa. A negative amount gives
            // negative numbers, which index Units below zero and throw.
            var paisa = (long)((value - rupees) * 100);
            var words = NumberToWords(rupees) + " Rupees";
            if (paisa > 0)
            {
                words += " and " + NumberToWords(paisa) + " Paisa";
            }
            return words;
        }

        private static string NumberToWords(long number)
        {
            // A lakh is 100,000 and a crore 10,000,000. Past a crore, the count of crores is
            // spelled again, so 250,000,000 gives Twenty Five Crore.
            if (number < 20)
                return Units[number];
            if (number < 100)
                return Tens[number / 10] + (number % 10 > 0 ? " " + Units[number % 10] : "");
            if (number < 1000)
                return Part(number, 100, "Hundred");
            if (number < 100000)
                return Part(number, 1000, "Thousand");
            if (number < 10000000)
                return Part(number, 100000, "Lakh");
            return Part(number, 10000000, "Crore");
        }

        private static string Part(long number, long size, string name)
        {
            // For 1250 this gives One, then Thousand, then 250 as Two Hundred Fifty; a zero
            // remainder adds nothing.
            return NumberToWords(number / size) + " " + name + (number % size > 0 ? " " + NumberToWords(number % size) : "");
        }
    }
}
