/*
 * Reads LanguageZone values by matching, case-insensitively, an enabled language's zone name or
 * enum name, and otherwise defers to StringEnumConverter. The list of enabled languages is
 * captured once per converter instance.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class LanguageEnumConverter : StringEnumConverter
{
    private readonly LanguageZone[] languageZones;

    public LanguageEnumConverter()
	{
		languageZones = LanguageConfiguration.GetEnabledLanguages().ToArray();
    }

    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof (LanguageZone);
    }

    public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        if (reader.TokenType == JsonToken.Null)
        {
            // JSON null yields null only for a Nullable target; otherwise it throws.
            if (!(Nullable.GetUnderlyingType(objectType) != null))
            {
                throw new JsonSerializationException();
            }

            return null;
        }

        // For a string token this is its text without quotes.
        string value = JToken.Load(reader).ToString();
		if (EqualsAnyLanguageValue(value, out LanguageZone languageZone))
		{
			return languageZone;
		}

		return base.ReadJson(reader, objectType, existingValue, serializer);
    }

	private bool EqualsAnyLanguageValue(string value, out LanguageZone languageZone)
	{
		StringComparison comparison = StringComparison.OrdinalIgnoreCase;
		foreach (LanguageZone _languageZone in languageZones)
		{
			// The zone name is tried before the enum name, and the first enabled zone that matches
			// wins. Values that match nothing fall through to the base converter.
			if (value.Equals(_languageZone.ToZoneName(), comparison) || value.Equals(_languageZone.ToString(), comparison))
			{
				languageZone = _languageZone;
				return true;
			}
		}

		languageZone = default;
		return false;
    }
}
