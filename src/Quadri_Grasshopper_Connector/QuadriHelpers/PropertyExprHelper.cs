/*
 * Translates property expressions between attribute names and attribute ids.
 * BuildAttributeNameIdDict pairs two FeatureSets that hold the same results, one keyed by names
 * and one by ids, by position. It splits each key into path segments with Pattern and records a
 * name-to-id entry for each segment. TransformNameToId and TransformIdToName rewrite an expression
 * segment by segment with that dictionary or with its inversion from ToAttributeIdNameDict. The
 * two private routines prune id-keyed attributes around the key "1900005|1900006".
 */
using Novapoint.Service.TaskConnector;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Vianova.Novapoint.NDAPI;
using Grasshopper.Kernel;



namespace Quadri_Grasshopper_Connector
{
    public static class PropertyExprHelper
    {
        /// <summary>
        /// Group 1 is the shortest segment text that is followed by a '|', by an index such as
        /// "[3]" with an optional '|', or by the end of the string. For example, "A|B[2]|C" matches
        /// "A|", "B[2]|" and "C", with group 1 being "A", "B" and "C".
        /// </summary>
        private const string Pattern = @"(.+?)(?:\||\[\d+\]\|?|$)";

        /// <summary>
        /// Features and attributes are read at the same indices from both sets, so the id set must
        /// hold the same entries in the same order, at least as many at each level. Segments pair
        /// by position, and extra segments on the longer key are ignored. The first id seen for a
        /// name is kept, and later duplicates are skipped.
        /// </summary>
        public static void BuildAttributeNameIdDict(FeatureSet featuresWithNameAttributes, FeatureSet featuresWithIdAttributes,
            Dictionary<string, string> attributeNameIdDict)
        {
            for (int ni = 0; ni < featuresWithNameAttributes.Count; ni++)
            {
                var featureWithNameAttributes = featuresWithNameAttributes[ni];
                var featureWithIdAttributes = featuresWithIdAttributes[ni];

                for (int i = 0; i < featureWithNameAttributes.Attributes.Count; i++)
                {
                    var kv_FeatureWithNameAttributes = featureWithNameAttributes.Attributes[i];
                    var kv_FeatureWithIdAttributes = featureWithIdAttributes.Attributes[i];

                    // skip attributes containing property expression OBJ_..
                    if (kv_FeatureWithNameAttributes.Key.StartsWith("OBJ_")) continue;

                    MatchCollection matches_Names = Regex.Matches(kv_FeatureWithNameAttributes.Key, Pattern);
                    MatchCollection matches_Ids = Regex.Matches(kv_FeatureWithIdAttributes.Key, Pattern);

                    for (int j = 0; j < matches_Names.Count && j < matches_Ids.Count; j++)
                    {
                        if (matches_Names[j].Groups.Count >= 2 && matches_Ids[j].Groups.Count >= 2)
                        {
                            string nameAttr = matches_Names[j].Groups[1].Value;
                            string idAttr = matches_Ids[j].Groups[1].Value;

                            if (!attributeNameIdDict.ContainsKey(nameAttr))
                            {
                                attributeNameIdDict.Add(nameAttr, idAttr);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A segment whose text is a known name is replaced by its id, and its separator or index
        /// suffix is kept; unknown segments pass through unchanged. For example, with {"Road" →
        /// "17"}, "Road[1]|Width" becomes "17[1]|Width".
        /// </summary>
        public static string TransformNameToId(string namePropertyExpr, Dictionary<string, string> attributeNameIdDict)
        {
            string idPropertyExpr = Regex.Replace(namePropertyExpr, Pattern,
                match =>
                {
                    var nameStr = match.Groups[1].Value;
                    if (attributeNameIdDict.TryGetValue(nameStr, out string idStr))
                    {
                        // postStr is whatever the pattern consumed after the segment text: "|",
                        // "[n]", "[n]|" or nothing at the end of the string.
                        string postStr = match.Value.Substring(nameStr.Length);
                        return idStr + postStr;
                    }
                    return match.Value;
                });

            return idPropertyExpr;
        }
        /// <summary>
        /// Mirror of TransformNameToId. It needs an id-to-name dictionary, such as one built by
        /// ToAttributeIdNameDict.
        /// </summary>
        public static string TransformIdToName(string idPropertyExpr, Dictionary<string, string> attributeIdNameDict)
        {
            string namePropertyExpr = Regex.Replace(idPropertyExpr, Pattern,
                match =>
                {
                    var idStr = match.Groups[1].Value;
                    if (attributeIdNameDict.TryGetValue(idStr, out string nameStr))
                    {
                        string postStr = match.Value.Substring(idStr.Length);
                        return nameStr + postStr;
                    }
                    return match.Value;
                });

            return namePropertyExpr;
        }

        public static Dictionary<string, string> ToAttributeIdNameDict(Dictionary<string, string> attributeNameIdDict)
        {
            Dictionary<string, string> attributeIdNameDict = new Dictionary<string, string>();

            foreach (var pair in attributeNameIdDict)
            {
                // The indexer assignment does not throw when two names share an id; the name
                // enumerated last wins.
                attributeIdNameDict[pair.Value] = pair.Key;
            }

            return attributeIdNameDict;
        }

        /// <summary>
        /// Remove any non leave attribute id keys, except for the surface id pseudo attribute.
        /// </summary>
        static void TrimNonLeaveIdAttributes(FeatureSet features)
        {
            foreach (var feature in features)
            {
                // An attribute is removed when the next key extends it with '|', and i steps back
                // so the new neighbour pair is compared. For example, keys "5", "5|7", "5|7|9"
                // reduce to "5|7|9". This relies on each parent directly preceding its child.
                for (int i = 1; i < feature.Attributes.Count; i++) //Skip first attribute
                {
                    var prevAttr = feature.Attributes[i - 1];
                    var currAttr = feature.Attributes[i];

                    string currKey = prevAttr.Key;
                    // If the previous attribute key is not a leave then remove it. Keep "1900005|1900006"
                    if (currAttr.Key.StartsWith(currKey + "|") && currKey != "1900005|1900006")
                    {
                        feature.Attributes.RemoveAt(i - 1);
                        i--;
                    }
                }
            }
        }

        /// <summary>
        /// Remove any id keys below 1900005|1900006 and rename that key to 1900005. Beware, this is irreversible on this specific query.
        /// </summary>
        static void CleanupIdAttributes(FeatureSet features)
        {
            foreach (var feature in features)
            {
                // The loop runs backwards so RemoveAt never shifts entries that are still
                // unvisited. The value of the renamed key is kept.
                for (int i = feature.Attributes.Count - 1; i >= 0; i--)
                {
                    var attr = feature.Attributes[i];
                    string key = attr.Key;
                    if (key.StartsWith("1900005|1900006"))
                    {
                        //Keep 1900005|1900006 as 1900005, but remove 1900005|1900006|...
                        if (key == "1900005|1900006")
                        {
                            // Replace key with the plain surface id
                            feature.Attributes[i] = new KeyValuePair<string, string>("1900005", attr.Value);
                        }
                        else
                        {
                            feature.Attributes.RemoveAt(i);
                        }
                    }
                }
            }
        }
    }
}
