/*
 * Decides whether a station XML node qualifies: its br and lc attributes must reach the given
 * minimums and its mt attribute must be audio/mpeg.
 */
using System;
using System.Xml;

namespace Quadelix.Library
{
    class StationValidator
    {
        public static bool MeetsRequirements(string minBitRate, string minListeners, XmlNode stationNode)
        {
            bool meetsBitRate = ValidatePair(stationNode, minBitRate, "br");
            bool meetsListeners = ValidatePair(stationNode, minListeners, "lc");
            // A missing mt gives the placeholder text, which never equals audio/mpeg.
            bool usesMPEG = GetAttributeValue(stationNode, "mt", "Not MPEG") == "audio/mpeg";

            return (meetsBitRate && meetsListeners && usesMPEG);
        }

        private static string GetAttributeValue(XmlNode stationNode, string attributeName, string nullValueOutput)
        {
            string valueToReturn ="";
            XmlNode Attribute = stationNode.Attributes.GetNamedItem(attributeName);
            if (Attribute != null)
                valueToReturn = Attribute.Value;
            else
                valueToReturn = nullValueOutput;
            return valueToReturn;
        }

        private static bool ValidatePair(XmlNode stationNode, string comparision, string attrToCompare)
        {
            int comparovisioL;
            int valueToCompare = 0;
            // A missing attribute counts as 0, and text that fails to parse, in the attribute or
            // the threshold, also becomes 0. For example br="128" against "64" passes, a missing
            // br against "64" fails, and an empty threshold lets any non-negative value pass.
            Int32.TryParse(GetAttributeValue(stationNode, attrToCompare, "0"), out valueToCompare);
            Int32.TryParse(comparision, out comparovisioL);
            return valueToCompare >= comparovisioL;
        }
    }
}
