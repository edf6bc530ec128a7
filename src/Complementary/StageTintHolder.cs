/*
 * Holds a stage tint color and multiplier, defaulting to white and 1, and converts it to and from
 * a JSON node that stores r, g, b and a under TintColor and a float under Multiplier.
 */
using UnityEngine;
using TelmeLor.Framework;

namespace TelmeLor.Complementary
{
    public class StageTintHolder : System.ICloneable
    {
        public Color TintColor;
        public float Multiplier;

        public StageTintHolder()
        {
            TintColor = Color.white;
            Multiplier = 1;
        }

        /// <summary>
        /// Color is a struct, so the copy shares nothing with the source.
        /// </summary>
        public object Clone()
        {
            return new StageTintHolder
            {
                TintColor = this.TintColor,
                Multiplier = this.Multiplier
            };
        }

        public JSONNode DataToJsonNode()
        {
            JSONClass jsonDataObj = new JSONClass();

            JSONNode tempcolorDataObj = new JSONClass();
            tempcolorDataObj["r"].AsFloat = TintColor.r;
            tempcolorDataObj["g"].AsFloat = TintColor.g;
            tempcolorDataObj["b"].AsFloat = TintColor.b;
            tempcolorDataObj["a"].AsFloat = TintColor.a;

            jsonDataObj["TintColor"] = tempcolorDataObj;
            jsonDataObj["Multiplier"].AsFloat = Multiplier;

            return jsonDataObj;
        }

        public static StageTintHolder JsonNodeToData(JSONNode json)
        {
            StageTintHolder holder = new StageTintHolder();

            // When the TintColor or Multiplier lookup compares equal to null, the value falls back
            // to the same white and 1 that the constructor sets.
            holder.TintColor = json["TintColor"] != null ? new Color(json["TintColor"]["r"].AsFloat, json["TintColor"]["g"].AsFloat, json["TintColor"]["b"].AsFloat, json["TintColor"]["a"].AsFloat) : new Color(1.0f, 1.0f, 1.0f, 1.0f);
            holder.Multiplier = json["Multiplier"] != null ? json["Multiplier"].AsFloat : 1;

            return holder;
        }
    }
}
