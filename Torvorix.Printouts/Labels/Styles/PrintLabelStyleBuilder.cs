/*
 * Two fluent builders of PrintLabelStyle share their font calls through a generic base that
 * returns the derived builder type, so a chain can mix font calls with the derived builder's own.
 */
using System;
using System.Drawing;

namespace Torvorix.Printouts.Labels.Styles
{
    /// <summary>
    /// The font calls shared by the style builder and the label builder.
    /// </summary>
    public abstract class PrintLabelStyleBuilderBase<TBuilder> where TBuilder : PrintLabelStyleBuilderBase<TBuilder>
    {
        protected PrintLabelStyle Style { get; } = new PrintLabelStyle();

        public TBuilder AsBold() => With(() => Style.FontStyle = FontStyle.Bold);

        public TBuilder AsRegular() => With(() => Style.FontStyle = FontStyle.Regular);

        public TBuilder WithFontColor(Color color) => With(() => Style.FontColor = color);

        public TBuilder WithFontFamily(string fontFamily) => With(() => Style.FontFamily = fontFamily);

        public TBuilder WithFontSize(float fontSize) => With(() => Style.FontSize = fontSize);

        /// <summary>
        /// Runs the setting and returns this as TBuilder, so new
        /// PrintLabelBuilder().AsBold().WithText(...) keeps the label builder's type; the cast
        /// holds when a class names itself as TBuilder, as both builders here do.
        /// </summary>
        protected TBuilder With(Action set)
        {
            set();
            return (TBuilder)this;
        }
    }

    public class PrintLabelStyleBuilder : PrintLabelStyleBuilderBase<PrintLabelStyleBuilder>
    {
        /// <summary>
        /// Returns the same style object each time, so further settings on the builder change
        /// styles already submitted.
        /// </summary>
        public PrintLabelStyle Submit() => Style;
    }
}
