/*
 * Orders strings so that runs of digits compare by numeric value and other runs compare as text,
 * for use wherever an IComparer<string> is taken. Compare walks both strings in step, cuts each
 * into its next group of consecutive digits or non-digits, and compares the paired groups until
 * one pair differs.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class AlphanumComparatorFast : IComparer<string>
{
    public int Compare(string _s1, string _s2)
    {
        // A null on either side counts as equal to anything, so nulls never throw here.
        if(_s1 == null)
        {
            return 0;
        }
         
        if(_s2 == null)
        {
            return 0;
        }
         
        int lenS1 = _s1.Length;
        int lenS2 = _s2.Length;
        int iS1 = 0;
        int iS2 = 0;
        
        // Each pass takes one group from each string, so the strings advance group by group rather
        // than char by char.
        while ((iS1 < lenS1) && (iS2 < lenS2))
         {
            var letterS1 = _s1 [iS1];
            var letterS2 = _s2 [iS2];
            char[] letters = new char[lenS1];
            int lettersLength = 0;
            char[] numbers = new char[lenS2];
            int numbersLength = 0;

            // Keeps adding characters while each one's digit-ness matches the group's first
            // character, stopping at the end of the string.
            do
            {
             // Collect next group of same type chars:
             letters[lettersLength++] = letterS1;
             iS1++;

             if (iS1 < lenS1) 
             {
              letterS1 = _s1 [iS1];
             } 
             else 
             { 
              break; 
             }
            } while (char.IsDigit (letterS1) == char.IsDigit (letters [0]));

            do
            {
             // Collect next group of same type chars:
             numbers [numbersLength++] = letterS2;
             iS2++;

             if (iS2 < lenS2) 
             {
              letterS2 = _s2 [iS2];
             } 
             else 
             { 
              break; 
             }

            } while (char.IsDigit (letterS2) == char.IsDigit (numbers [0]));

            string strValueA = new string (letters);
            string strValueB = new string (numbers);
            int result;

            // Two digit groups compare as integers, so "9" sorts before "10", unlike plain text
            // order.
            if (char.IsDigit (letters [0]) && char.IsDigit (numbers [0]))
            {
                int iValueA = int.Parse (strValueA);
                int iValueB = int.Parse (strValueB);
                
                result = iValueA.CompareTo (iValueB);
            }
            else
            {
                result = strValueA.CompareTo(strValueB);
            }

            if (result != 0) 
            {
                return result;
            }
         }

         // Reached only when one string ran out with every compared group equal, so the shorter
         // string sorts first.
         return lenS1 - lenS2;
        }
}
