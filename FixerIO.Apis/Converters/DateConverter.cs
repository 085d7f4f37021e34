/*
 * Json date converter that reads and writes dates as "yyyy-MM-dd" strings, with no time part.
 */
using Newtonsoft.Json.Converters;

namespace FixerIO.Apis.Converters
{
    public class DateConverter : IsoDateTimeConverter
    {
        public DateConverter() =>
            base.DateTimeFormat = "yyyy-MM-dd";
    }
}
