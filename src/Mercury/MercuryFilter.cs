/*
 * Turns loosely typed game data into integers, tables and lists, and fills text templates with
 * numbers. Placeholders like "<name>" are filled from argument tables, the character's inventory,
 * book objects or config. Expressions are computed by one shared LogicEvaluator that is created on
 * first use. The ReplaceValues overloads call each other to walk nested data: the Hashtable
 * overload builds new tables, while the ArrayList overload rewrites lists in place. Every computed
 * value ends up in evaluateString, which resolves a token from args first, then inventory, then
 * config.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text.RegularExpressions;

namespace Mercury
{

	public class MercuryFilter
	{
        /// <summary>
        /// Shared by both evaluateString overloads and Tokenize; whichever of them runs first
        /// creates it, and every later call reuses that one instance.
        /// </summary>
        static private LogicEvaluator evaluator = null;

        // very similar functions as MercuryEvent, except we are not looking for actions, but
        // simply performing and returning numbers

        public static int IntFromWorldValue (object unknownType) {
            // A result of 0 covers both a real zero and any text ParseInt could not read (that
            // case is also logged), and either one takes the slower path. Example: "<gold>" with 5
            // gold in the inventory fails the first parse and gives 0, StringFromWorldValue turns
            // it into "5", and the second parse returns 5.
            int toRet = (ParseInt(unknownType));
            if (toRet == 0) {
                string strfromworld = StringFromWorldValue(unknownType);
                toRet = (ParseInt(strfromworld));
                return toRet;
            }
            return toRet;
            
        }
        /// <summary>
        /// A non-string argument becomes null through the as cast. For each placeholder the first
        /// source that knows the name wins: the quantity of an item the character holds, else the
        /// parsed "value" entry of a book object with that id, else a config integer. A name none
        /// of them knows, or a book object without "value", is left in the text as it is.
        /// </summary>
        public static string StringFromWorldValue(object unknownType) {
            // hmm, not going to do anything to convert int to string?
            string strValue = unknownType as string;

            // primary conversion happening here: <$INVENTORY>
            if (Tin.String.Contains(strValue, '<')) {
                // The lazy .*? makes "<a> and <b>" give two matches, "a" and "b", instead of one
                // match spanning both.
                string strMatch = @"\<(.*?)\>";
                MatchCollection mcMatches = Regex.Matches(strValue, strMatch);
                foreach (Match m in mcMatches) {
                    if (BBGameController.instance.character.InventoryItem(m.Groups[1].Value) != null) {
                        // Replace swaps every occurrence of the matched text, so a placeholder
                        // repeated in the string is filled at its first match; the later matches
                        // then find nothing left to replace.
                        strValue = strValue.Replace(m.Groups[0].Value, string.Empty + BBGameController.instance.character.InventoryItemQuantity(m.Groups[1].Value));
                    } else if (BBGameController.instance.book.gameObjectWithID(m.Groups[1].Value) != null) {
                        if (BBGameController.instance.book.gameObjectWithID(m.Groups[1].Value).ContainsKey("value")) {
                            strValue = strValue.Replace(m.Groups[0].Value, string.Empty + ParseInt(BBGameController.instance.book.gameObjectWithID(m.Groups[1].Value)["value"]));
                        }
                    } else if (ConfigManager.Contains (m.Groups [1].Value)) {
                        strValue = strValue.Replace (m.Groups [0].Value, string.Empty + ConfigManager.Get<int> (m.Groups [1].Value));
                    }
                }
            }


            // if there's still some math to do...
            if (Tin.String.Contains(strValue, '[')) {

                string strMatch = @"\[(.*?)\]";
                MatchCollection mcMatches = Regex.Matches(strValue, strMatch);
                foreach (Match m in mcMatches) {
                    // Runs after placeholder expansion, so any placeholder inside a bracket is
                    // already a number. The args-less evaluateString is used here, so tokens can
                    // only resolve from inventory and config.
                    strValue = strValue.Replace(m.Groups[0].Value, string.Empty + evaluateString(m.Groups[1].Value));
                }
            }

            return strValue;
        }

        /////////
        // Convenience functions meant to parse and handle the arbitrary types and formats of the raw data
        /// /////
        public static int ParseInt(object unknown)
        {
            if (unknown == null)
                return 0;

            // just hte simplest case

            if (unknown is int)
                return (int)unknown;


            // not as simple, but still supported
            if (unknown.GetType() == (typeof(System.Double))) {
                // The cast truncates toward zero: 2.9 gives 2 and -2.9 gives -2.
                double asDouble = (double) unknown;
                return (int)asDouble;
            }

            // standard "string" parse
            int result = 0;

            string strUnknown = unknown.ToString();
            // NumberStyles.Any with the invariant culture accepts text such as " 1,000 " (1000) or
            // "3.00" (3), but "3.5" fails because integer parsing rejects a non-zero fraction. Any
            // other type, such as float or long, arrives here through ToString. A failure logs and
            // returns 0, so callers cannot tell it apart from a real zero.
            if (! int.TryParse(strUnknown, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out result))
            {
                TIN.Bug("mercuryfilter", "cannot parse: " + unknown);
                return 0;
            }

            return result;
        }

        /// <summary>
        /// Parses any given object to Hashtable
        /// </summary>
        /// <param name="unknown"></param>
        /// <returns></returns>
        public static Hashtable ParseHash(object unknown)
        {
            if (unknown == null)
                return null;

            Hashtable t = null;




            // A Hashtable comes back as the same instance, not a copy. Any other value is wrapped
            // under "default", and there the as cast turns a non-string value into null.
            if (unknown is Hashtable)
                t = unknown as Hashtable;
            else
            {
                t = new Hashtable();
                t["default"] = unknown as string;
            }

            return t;
        }

        public static ArrayList ParseArray(object unknown)
        {
            if (unknown == null)
                return null;

            ArrayList a = null;

            // An ArrayList comes back as the same instance; any other value becomes a one-element
            // list, so 7 becomes [7].
            if (unknown is ArrayList)
                a = unknown as ArrayList;
            else
            {
                a = new ArrayList();
                a.Add(unknown);
            }

            return a;

        }
        /// <summary>
        /// converts a Hashtable w/ string keys, to a dict w/ string keys
        /// </summary>
        /// <param name="h"></param>
        /// <returns></returns>
        public static Dictionary<string, T> ParseDict<T>(Hashtable h)
        {

            if (h == null)
                return null;

            Dictionary<string, T> d = new Dictionary<string, T>();
            // Every key must be a string and every value exactly of type T, because a boxed value
            // unboxes only to its own type (a stored int cannot be read as long). Anything else
            // throws InvalidCastException.
            foreach (string key in h.Keys)
            {
                d[key] = (T)h[key];
            }

            return d;
        }


        public static string ReplaceValues(string raw, Hashtable args)
        {


           
            // With no args, raw is returned untouched, so neither the placeholder step nor the
            // math steps run.
            if (args == null)
                return raw;

            // replace values
            foreach (string key in args.Keys)
            {

                // A nested table adds its own subkeys and its outer key is ignored. With args
                // {stats:{hp:10}}, "<hp>" becomes "10" and "<stats>" stays as written. Entries are
                // visited in Hashtable order, so when two sources share a name, whichever comes
                // first fills it.
                if (args[key] is Hashtable)
                {
                    // we have a dictionary
                    Hashtable subvalues = args[key] as Hashtable;
                    foreach (string subkey in subvalues.Keys)
                    {

                        if (raw.Contains("<" + subkey + ">"))
                            raw = raw.Replace("<" + subkey + ">", subvalues[subkey].ToString());
                    }

                }
                else
                {
                    if (raw.Contains("<" + key + ">"))
                        raw = raw.Replace("<" + key + ">", args[key].ToString());
                }

            }
            // do maths
            if (raw.Contains("<") && raw.Contains(">"))
            {

                // Splitting on both angle brackets also yields the plain text around placeholders.
                // Every non-empty piece is passed to the evaluator, but only a piece that still
                // appears as "<piece>" is replaced. For "hp <a> left" the pieces are "hp ", "a"
                // and " left", and only "<a>" is swapped for its result.
                string[] equations = raw.Split(new char[] { '<', '>' });
                for (int i = 0; i < equations.Length; i++)
                {
                    if (equations[i].IsNullOrEmpty())
                        continue;
                    int val = MercuryFilter.evaluateString(equations[i], args);

                    raw = raw.Replace("<" + equations[i] + ">", val.ToString());
                }

            }

            if (!raw.Contains("["))
                return raw;


            // Same scheme for square brackets: "[x]" is replaced by the integer the evaluator
            // returns for x, with tokens looked up in args first.
            string[] equations2 = raw.Split(new char[] { '[', ']' });
            for (int i = 0; i < equations2.Length; i++)
            {
                if (equations2[i].IsNullOrEmpty())
                    continue;
                int val = MercuryFilter.evaluateString(equations2[i], args);

                raw = raw.Replace("[" + equations2[i] + "]", val.ToString());
            }



            return raw;
        }

        /// <summary>
        /// Replaces values in the hashtable based on the criteria in the args hashtable
        /// e.g. "hey, my name is <name>, and I am <age>" --> "hey, my name is chris, and I am 13"
        /// </summary>
        /// <param name="r"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static Hashtable ReplaceValues(Hashtable r, Hashtable args)
        {

            // With no args, r itself is returned. Otherwise the result is a new top-level table
            // and nested tables are new as well. ArrayList values, however, are rewritten in place
            // by the list overload and stored by reference, so r's lists change too. r must not be
            // null when args is given.
            if (args == null)
                return r;

            // Hashtables are "read only", so we need to create a new one
            Hashtable returnDict = new Hashtable();
            foreach (string key in r.Keys)
            {
                // if we are already a nested table, recurse!
                if (r[key] is Hashtable)
                {
                    returnDict[key] = ReplaceValues(r[key] as Hashtable, args);
                    continue;
                }
                if (r[key] is ArrayList)
                {
                    returnDict[key] = ReplaceValues(r[key] as ArrayList, args);
                    continue;
                }
                // Any value that is neither table, list nor string is kept as it is.
                if (!(r[key] is string))
                {
                    returnDict[key] = r[key];
                    continue;
                }
                string rawValue = r[key] as string;
                // replace values
                foreach (string theKey in args.Keys)
                {

                    if (args[theKey] is Hashtable)
                    {
                        // we have a dictionary
                        Hashtable subvalues = args[theKey] as Hashtable;
                        foreach (string subkey in subvalues.Keys)
                        {

                            if (rawValue.Contains("<" + subkey + ">"))
                                rawValue = rawValue.Replace("<" + subkey + ">", subvalues[subkey].ToString());
                        }

                    }
                    else
                    {
                        if (rawValue.Contains("<" + theKey + ">"))
                            rawValue = rawValue.Replace("<" + theKey + ">", args[theKey].ToString());
                    }

                }
                // do maths
                if (rawValue.Contains("<"))
                {
                    string[] equations = rawValue.Split(new char[] { '<', '>' });
                    for (int i = 0; i < equations.Length; i++)
                    {
                        if (equations[i].IsNullOrEmpty())
                            continue;


                        Debug.LogError("REPLACE THESE <> WITH []! " + equations[i]);
                        int val = MercuryFilter.evaluateString(equations[i], args);

                        rawValue = rawValue.Replace("<" + equations[i] + ">", val.ToString());
                    }

                }

                // A value with no square bracket is stored as it is after placeholder and
                // angle-bracket work.
                if (!rawValue.Contains("["))
                {
                    returnDict[key] = rawValue;
                    continue;
                }

                string[] equations2 = rawValue.Split(new char[] { '[', ']' });
                for (int i = 0; i < equations2.Length; i++)
                {
                    if (equations2[i].IsNullOrEmpty())
                        continue;
                    int val = MercuryFilter.evaluateString(equations2[i], args);

                    rawValue = rawValue.Replace("[" + equations2[i] + "]", val.ToString());
                }


                returnDict[key] = rawValue;
            }
            //
            return returnDict;
        }


        public static ArrayList ReplaceValues(ArrayList r, Hashtable args)
        {

            // Rewrites the list in place and returns the same instance. Nested tables are replaced
            // by new copies, while nested lists are rewritten in place as well.
            if (args == null)
                return r;
            // we need to mutate this guy (ArrayList is a reference type)
            for (int key = 0; key < r.Count; key++)
            {
                if (r[key] is Hashtable)
                {
                    r[key] = ReplaceValues(r[key] as Hashtable, args);
                    continue;
                }
                if (r[key] is ArrayList)
                {
                    r[key] = ReplaceValues(r[key] as ArrayList, args);
                    continue;
                }
                // Elements that are not strings are left in the list untouched.
                if (!(r[key] is string))
                    continue;


                string rawValue = r[key] as string;
                // replace values
                foreach (string theKey in args.Keys)
                {

                    if (args[theKey] is Hashtable)
                    {
                        // we have a dictionary
                        Hashtable subvalues = args[theKey] as Hashtable;
                        foreach (string subkey in subvalues.Keys)
                        {

                            if (rawValue.Contains("<" + subkey + ">"))
                                rawValue = rawValue.Replace("<" + subkey + ">", subvalues[subkey].ToString());
                        }

                    }
                    else
                    {
                        if (rawValue.Contains("<" + theKey + ">"))
                            rawValue = rawValue.Replace("<" + theKey + ">", args[theKey].ToString());
                    }

                }
                // do maths
                if (rawValue.Contains("<"))
                {
                    string[] equations = rawValue.Split(new char[] { '<', '>' });
                    for (int i = 0; i < equations.Length; i++)
                    {
                        if (equations[i].IsNullOrEmpty())
                            continue;
                        
                        Debug.LogError("REPLACE THESE <> WITH []! " + equations[i]);
                        int val = MercuryFilter.evaluateString(equations[i], args);

                        rawValue = rawValue.Replace("<" + equations[i] + ">", val.ToString());
                    }

                }

                if (!rawValue.Contains("["))
                {
                    r[key] = rawValue;
                    continue;
                }

                string[] equations2 = rawValue.Split(new char[] { '[', ']' });
                for (int i = 0; i < equations2.Length; i++)
                {
                    if (equations2[i].IsNullOrEmpty())
                        continue;
                    int val = MercuryFilter.evaluateString(equations2[i], args);

                    rawValue = rawValue.Replace("[" + equations2[i] + "]", val.ToString());
                }

                r[key] = rawValue;

            }
            return r;
        }
    

        /// <summary>
        /// Null or empty input gives 0 without creating or calling the evaluator.
        /// </summary>
        public static int evaluateString(string raw, Hashtable args)
        {
            if (raw.IsNullOrEmpty())
                return 0;
            if (evaluator == null)
                evaluator = new LogicEvaluator();
            return evaluator.evaluateString(raw, delegate(string theToken) {
                // When there is no game controller or character, every token resolves to 0, even
                // one that args defines.
                if (BBGameController.instance == null)
                    return 0;
                if (BBGameController.instance.character == null)
                    return 0;

                // we want to check in the filter hashtable,
                // OR fall back on GameController variables
                int r = args != null && args.ContainsKey(theToken) ?  ParseInt(args[theToken]) : 0;
                if(r == 0)
                    r =  BBGameController.instance.character.InventoryItemQuantity(theToken);
                if(r == 0 && ConfigManager.instance.intForKey(theToken.ToLower()) > 0)
                    r = ConfigManager.instance.intForKey(theToken.ToLower());
                return r;
            });
        }
        public static int evaluateString(string raw)
        {
            if (raw.IsNullOrEmpty())
                return 0;
            if (evaluator == null)
                evaluator = new LogicEvaluator();


            // Same resolver as the args overload, minus the args lookup: inventory quantity first,
            // then a positive config value, else 0.
            return evaluator.evaluateString(raw, delegate(string theToken) {
                
                if (BBGameController.instance == null)
                    return 0;
                if (BBGameController.instance.character == null)
                    return 0;
                int r = BBGameController.instance.character.InventoryItemQuantity (theToken);
				if (r == 0 && ConfigManager.instance.intForKey (theToken.ToLower ()) > 0)
					r = ConfigManager.instance.intForKey (theToken.ToLower ());
				return r;
            });
        }

        /// <summary>
        /// The record must hold a string under "value"; if it does not, ToLower fails on null. The
        /// result is the opposite of evaluate: "none" in any letter case gives false, a positive
        /// evaluation gives false, and zero or a negative evaluation gives true.
        /// </summary>
        public static bool checkFilter(Hashtable record) {
            // now we have a hashtable like:
            // value -> "(a-0) > 0"
            string value = record["value"] as string;

            if (value.ToLower() == "none")
            {
                return false;
            }
            int evaluation = MercuryFilter.evaluateString(value);
            if (evaluation > 0)
                return false;
            return true;
        }

        public static bool evaluate(string raw)
        {
            // Any positive integer counts as true; zero, a negative result, and null or empty
            // input count as false.
            int evaluation = MercuryFilter.evaluateString(raw);
            if (evaluation > 0)
                return true;
            return false;
        }

        public static List<string> Tokenize(string raw)
        {
            // Shares the lazily created evaluator, so tokenizing before any evaluation also
            // creates it.
            if (evaluator == null)
                evaluator = new LogicEvaluator();

            return evaluator.tokenize(raw);
        }   
	}
}
