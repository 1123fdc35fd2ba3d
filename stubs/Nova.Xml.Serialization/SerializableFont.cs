// Stand-in for the shared XML library's font and colour wrappers (SerializableFont,
// SerializebleColor). Written from PlutoManager's calls.
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Xml.Serialization;

namespace Nova.Xml.Serialization
{
    /// <summary>A font that XmlSerializer writes as its text form, e.g. "Arial, 8pt".</summary>
    public class SerializableFont
    {
        /// <summary>
        /// True: the text form uses the zh-CN culture's number and list formats, so a file reads
        /// the same on every machine; false: the invariant culture.
        /// </summary>
        public static bool IsSerializaByChinaCulture;

        /// <summary>The font.</summary>
        [XmlIgnore]
        public Font Font;

        /// <summary>The font's text form, as saved.</summary>
        [XmlText]
        public string FontText
        {
            get { return Font == null ? null : Converter.ConvertToString(null, Culture, Font); }
            set { Font = string.IsNullOrEmpty(value) ? null : (Font)Converter.ConvertFromString(null, Culture, value); }
        }

        private static TypeConverter Converter
        {
            get { return TypeDescriptor.GetConverter(typeof(Font)); }
        }

        private static CultureInfo Culture
        {
            get { return IsSerializaByChinaCulture ? new CultureInfo("zh-CN") : CultureInfo.InvariantCulture; }
        }
    }

    /// <summary>Turns a colour into text and back, for <see cref="SerializebleColor"/>.</summary>
    public interface IColorSerializer
    {
        /// <summary>The text form of a colour.</summary>
        string ToText(Color color);

        /// <summary>The colour of a text form.</summary>
        Color FromText(string text);
    }

    /// <summary>A colour that XmlSerializer writes as text (HTML form unless a special form is set).</summary>
    public class SerializebleColor
    {
        /// <summary>A program's own text form of colours; null: the HTML form.</summary>
        public static IColorSerializer SepecialSerialize;

        /// <summary>The colour.</summary>
        [XmlIgnore]
        public Color Color;

        /// <summary>The colour's text form, as saved.</summary>
        [XmlText]
        public string ColorText
        {
            get { return SepecialSerialize != null ? SepecialSerialize.ToText(Color) : ColorTranslator.ToHtml(Color); }
            set { Color = SepecialSerialize != null ? SepecialSerialize.FromText(value) : ColorTranslator.FromHtml(value); }
        }
    }
}
