/*
 * Builds a string of the requested length by drawing each character on its own from 62 letters and
 * digits with the shared random generator.
 */
using System;

namespace Bang.Common.Utils
{
    /// <summary>
    /// Random letters and digits, for lobby ids and authenticators.
    /// </summary>
    public static class RandomStringGenerator
    {
        private const string CHARACTERS = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

        public static string Generate(int length)
        {
            // A length of zero gives an empty string, and a negative length makes the array
            // allocation throw.
            var result = new char[length];
            for (int i = 0; i < length; i++)
            {
                result[i] = CHARACTERS[Random.Shared.Next(CHARACTERS.Length)];
            }
            return new string(result);
        }
    }
}
