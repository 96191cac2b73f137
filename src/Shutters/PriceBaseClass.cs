/*
 * Models the price base JSON. ParseBase deserializes the whole document with Newtonsoft and
 * rejects a base missing colors, profiles or tableProfiles. It then reads the update date from a
 * nested node. Every failure, including malformed JSON, gives null, so callers see one result for
 * every kind of bad input. The small classes below are plain field holders filled by matching JSON
 * names.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Shutters
{
    public class PriceBaseClass
    {
        public List<SColor> colors;
        public List<Unit> profiles, covers, corners;
        public List<OneColor> tubes, hangers, hooks;
        public List<TableProfile> tableProfiles;
        public List<ControlType> controlTypes;
        public List<LockingType> lockingTypes;
        public List<Engine> engines;
        public List<AutoControlType> autoControlTypes, autoRemoteControls;
        public Unit always;
        /// <summary>
        /// Filled from the JSON key "priceList" rather than from "elements".
        /// </summary>
        [JsonProperty("priceList")]
        public List<Element> elements;
        public string defaultHanger;
        public float cutExtra, bottomPlankHeight, workPercent, minWork, defaultDealerExtra, currencyRateUsd;
        public int adminPassword;
        /// <summary>
        /// Anything ToObject puts here is overwritten, because ParseDate always assigns its out
        /// argument.
        /// </summary>
        public DateTime LastUpdate;

        public static PriceBaseClass ParseBase(string json)
        {
            try
            {
                JObject root = JObject.Parse(json);
                PriceBaseClass priceBase = root.ToObject<PriceBaseClass>();
                // Without these three lists the base counts as unusable, even if the JSON parsed.
                if (priceBase.colors == null || priceBase.profiles == null || priceBase.tableProfiles == null)
                    return null;
                // When the node is missing, "" is passed instead of null. ParseDate's return value
                // is ignored.
                DataBase.ParseDate((string)root.SelectToken("updateData.lastUpdateDate") ?? "", out priceBase.LastUpdate);
                return priceBase;
            }
            catch
            {
                return null;
            }
        }
    }

    public class SColor { public string title, id; }
    public class OneColor { public string title, nameRu; public List<UnitElement> elements; }
    public class Unit { public string title; public List<OneColor> colors; public List<UnitElement> elements; }
    public class TableProfile { public string title; public List<TableCover> covers; public int maxWidth, addWidth; public float maxArea, weight, profileLamellaHeight; }
    public class TableCover { public string title; public int coverHeight; public List<TableTube> tubes; }
    public class TableTube { public string title; public int manualMaxHeight, driveMaxHeight; }
    public class ControlType { public string id, title; public List<string> conditions; public List<ControlParameter> types; public List<UnitElement> elements; }
    public class ControlParameter { public string title; public List<string> conditions; public List<UnitElement> elements; }
    public class LockingType { public string id, title, hanger; public List<string> conditions; public List<UnitElement> elements; }
    public class AutoControlType { public string title; public List<UnitElement> elements; }
    public class Engine { public string title; public bool hasReciever, NHK; public List<string> conditions; public List<UnitElement> elements; }
    public class Element { public string id, name; public float price; }
    public class UnitElement { public string id, description, amount, nameInPriceList; public List<Formula> formulas; public bool NeedCut; public double size, amountFloat, sumPrice; public float price; }
    // Firebase drops empty lists, so a formula without conditions arrives without the node
    public class Formula { public string formula; public List<string> conditions = new List<string>(); }
}
