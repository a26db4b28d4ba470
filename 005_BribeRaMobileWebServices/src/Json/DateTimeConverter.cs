/*
 * Serializes DateTime values as text in one fixed month/day/year, 12-hour pattern and reads them
 * back in any shape the invariant culture parses; model classes attach it through JsonConverter
 * attributes on their timestamp properties.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BribeRa.Mobile.WebServices.Json
{
	/// <summary>
	/// Converts to and from the JSON type using the JSON DateTime converter.
	/// </summary>
	public class DateTimeConverter : DateTimeConverterBase
	{
	    /// <summary>
	    /// Written and read in the invariant culture, whatever the device's: 14:05:09 writes as 2:05:09 PM.
	    /// </summary>
	    private const string Format = "M/d/yyyy h:mm:ss tt";

		/// <summary>
		/// Writes the specified value to the JSON response.
		/// </summary>
		/// <param name="writer">
		/// A <see cref="JsonWriter"/> to write responses.
		/// </param>
		/// <param name="value">
		/// A generic object containing the response's data.
		/// </param>
		/// <param name="serializer">
        /// A generic serializer using the current system settings.
		/// </param>
		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
            writer.WriteValue(((DateTime)value).ToString(Format, CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Reads the specified reader retrieved from a JSON response.
		/// </summary>
		/// <returns>
		/// The read.
		/// </returns>
		/// <param name='reader'>
		/// Reader.
		/// </param>
		/// <param name='objectType'>
		/// Object type.
		/// </param>
		/// <param name='existingValue'>
		/// Existing value.
		/// </param>
		/// <param name='serializer'>
		/// Serializer.
		/// </param>
		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			if (reader.Value == null)
			{
				return null;
			}

			// Parsing uses the invariant culture rather than Format; text that fails to parse throws.
			return DateTime.Parse(Convert.ToString(reader.Value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
		}
	}
}
