// Stand-in for NumberToWordsLib (not served here): writes a whole number in Persian words, as printed on cheques and invoices.
namespace NumberToWordsLib
{
    // Arabic is asked for by a caller that prints rial amounts; it gets the same Persian words.
    public enum Language { Persian = 1, Farsi = Persian, Arabic = 2 }

    public static class HumanReadableInteger
    {
        private static readonly string[] Ones =
        {
            "", "یک", "دو", "سه", "چهار", "پنج", "شش", "هفت", "هشت", "نه", "ده",
            "یازده", "دوازده", "سیزده", "چهارده", "پانزده", "شانزده", "هفده", "هجده", "نوزده"
        };
        private static readonly string[] Tens = { "", "", "بیست", "سی", "چهل", "پنجاه", "شصت", "هفتاد", "هشتاد", "نود" };
        private static readonly string[] Hundreds = { "", "یکصد", "دویست", "سیصد", "چهارصد", "پانصد", "ششصد", "هفتصد", "هشتصد", "نهصد" };
        private static readonly string[] Scales =
            { "", "هزار", "میلیون", "میلیارد", "تریلیون", "کوادریلیون", "کوینتیلیون", "سکستیلیون", "سپتیلیون", "اکتیلیون" };

        // The fraction is dropped: 1250.75 reads as 1250. Groups of three digits are joined with "و",
        // e.g. 1250 gives "یک هزار و دویست و پنجاه".
        public static string NumberToText(this decimal number, Language language)
        {
            number = decimal.Truncate(number);
            if (number == 0) return "صفر";
            if (number < 0) return "منفی " + NumberToText(-number, language);

            var groups = new List<string>();
            for (int scale = 0; number > 0; scale++, number = decimal.Truncate(number / 1000))
            {
                var group = (int)(number % 1000);
                if (group == 0) continue;
                var words = ThreeDigits(group);
                groups.Insert(0, scale == 0 ? words : words + " " + Scales[scale]);
            }
            return string.Join(" و ", groups);
        }

        private static string ThreeDigits(int n)
        {
            var parts = new List<string>();
            if (n >= 100) parts.Add(Hundreds[n / 100]);
            n %= 100;
            if (n >= 20)
            {
                parts.Add(Tens[n / 10]);
                if (n % 10 != 0) parts.Add(Ones[n % 10]);
            }
            else if (n > 0) parts.Add(Ones[n]);
            return string.Join(" و ", parts);
        }
    }
}
