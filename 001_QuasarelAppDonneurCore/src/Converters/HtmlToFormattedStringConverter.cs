/*
 * Turns a small HTML subset into a FormattedString of Spans for a Label. ProcessString first maps
 * line-break and paragraph tags to newlines. It then splits the text into plain sections and
 * sections wrapped in a, b, i or h1 to h6 tags, and strips any other tags from the text. Convert
 * builds one Span per section and picks bold, italic, heading, link or plain styling from the
 * section type. A Label passed as the converter parameter supplies the base font size, and
 * conversion back is not supported.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Converters
{
    public class HtmlToFormattedStringConverter : IValueConverter
    {
        /// <summary>
        /// Shared by every link span this converter instance creates; the tapped span's href
        /// arrives as the command parameter and is opened with the system launcher.
        /// </summary>
        private ICommand _navigationCommand = new Command<string>(async url =>
        {
            await Launcher.OpenAsync(url);
        });

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Label label = null;

            // Only a Label parameter is used; it sets the font size of bold, italic and heading
            // spans, and any other parameter leaves their size at the Span default.
            if (parameter is Label)
            {
                label = (Label)parameter;
            }

            var formattedString = new FormattedString();

            // A null value is treated as an empty string before ProcessString.
            var sections = ProcessString((string) value ?? string.Empty);

            // Section types come from the tag letter; plain sections have a null Type and fall
            // through to CreateSpan, so empty input yields a single empty span.
            foreach (var section in sections)
            {
                if (section.Type == "b")
                {
                    formattedString.Spans.Add(CreateBoldSpan(section, label));
                    continue;
                }

                if (section.Type == "i")
                {
                    formattedString.Spans.Add(CreateItalicSpan(section, label));
                    continue;
                }

                if (section.Type == "h")
                {
                    formattedString.Spans.Add(CreateTitleSpan(section, label));
                    continue;
                }

                if (section.Type == "a")
                {
                    formattedString.Spans.Add(CreateAnchorSpan(section));
                    continue;
                }

                formattedString.Spans.Add(CreateSpan(section));
            }
            return formattedString;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        private Span CreateSpan(StringSection section)
        {
            var span = new Span { Text = section.Text, FontFamily = (string)Application.Current.Resources["QuasarelFont"] };
            return span;
        }

        private Span CreateTitleSpan(StringSection section, Label label)
        {
            var span = CreateBoldSpan(section, label);
            var initfFontSize = label != null ? label.FontSize : span.FontSize;
            // Heading size grows as the level falls: with a label font size of 14, h1 gets 14 + (6
            // - 1) * 2 = 24 and h6 stays at 14.
            span.FontSize = initfFontSize + ((6 - section.Level.GetValueOrDefault()) * 2);
            return span;
        }

        private Span CreateAnchorSpan(StringSection section)
        {
            var span = CreateSpan(section);
            // An a tag without a quoted href becomes ordinary text with no tap handler or link
            // styling.
            if (!string.IsNullOrEmpty(section.Link))
            {
                span.GestureRecognizers.Add(new TapGestureRecognizer { Command = _navigationCommand, CommandParameter = section.Link });
                span.TextColor = (Color)Application.Current.Resources["DonorBlue"];
                span.TextDecorations = TextDecorations.Underline;
            }
            return span;
        }

        private Span CreateBoldSpan(StringSection section, Label label)
        {
            var span = new Span { Text = section.Text, FontAttributes = FontAttributes.Bold, FontFamily = (string)Application.Current.Resources["QuasarelFontBold"] };
            if (label != null)
            {
                span.FontSize = label.FontSize;
            }
            return span;
        }

        private Span CreateItalicSpan(StringSection section, Label label)
        {
            var span = new Span { Text = section.Text, FontAttributes = FontAttributes.Italic };
            if (label != null)
            {
                span.FontSize = label.FontSize;
            }
            return span;
        }

        private IList<StringSection> ProcessString(string rawText)
        {
            // Line breaks and paragraph tags become newlines before matching, so they end up in
            // the text instead of being stripped with other tags; Trim then drops newlines at the
            // edges.
            rawText = rawText.Replace("<br>", "\n");
            rawText = rawText.Replace("<br/>", "\n");
            rawText = rawText.Replace("<br />", "\n");
            rawText = rawText.Replace("<p>", "\n");
            rawText = rawText.Replace("</p>", "\n");
            rawText = rawText.Trim();

            // Non-greedy matching with Singleline pairs each opening tag with the nearest closing
            // tag, even across newlines, so nested tags are not handled as a tree.
            MatchCollection tags = Regex.Matches(rawText, @"(<([abi]).*?>.*?</([abi])>)|(<h[1-6]).*?>.*?(</h[1-6]>)", RegexOptions.Singleline);
            var sections = new List<StringSection>();
            int prevIndex = 0;
            foreach (Match tag in tags)
            {
                // The text before each match forms a plain section, possibly empty, so n matches
                // yield 2n + 1 sections once the trailing text is added.
                var rawSection = rawText.Substring(prevIndex, tag.Index - prevIndex);
                sections.Add(new StringSection { Text = Regex.Replace(rawSection, @"<.*?>", String.Empty) });

                prevIndex = tag.Index + tag.Length;

                // Extract title level
                var level = tag.Value.Substring(1, 1) == "h" ? tag.Value.Substring(2, 1) : null;
                // For an h tag the digit after "h" gives the level; other tags leave Level null.
                int? titleLevel = null;
                if (int.TryParse(level, out var lvl))
                {
                    titleLevel = lvl;
                }

                // Extract link if exists
                string link = Regex.Match(tag.Value, @"(?<=href=\"")[\S]+(?=\"")").Value;

                // Link holds the first quoted href value without whitespace, and is empty when
                // none is found; Type is the second character of the match, such as "a" for an
                // anchor tag.
                var customSection = new StringSection
                {
                    Link = link,
                    Text = Regex.Replace(tag.Value, @"<.*?>", String.Empty),
                    Type = tag.Value.Substring(1, 1),
                    Level = titleLevel                    
                };
                sections.Add(customSection);
            }
            // The text after the last match, or the whole string when nothing matched, always
            // closes the list.
            var lastRawSection = rawText.Substring(prevIndex);
            sections.Add(new StringSection { Text = Regex.Replace(lastRawSection, @"<.*?>", String.Empty) });
            return sections;
        }

        private class StringSection
        {
            public string Text { get; set; }
            public string Link { get; set; }
            public string Type { get; set; }
            public int? Level { get; set; }
        }
    }
}
