/*
 * Turns a string containing <b>, <i> and <u> tags into a Xamarin.Forms FormattedString of styled
 * spans. The whole text starts as one text token, and each tag kind in turn is split out into
 * start or end tokens. A final pass keeps a running TextFormat bit set, where start tokens switch
 * a flag on and end tokens switch it off, and emits one Span per text piece with the current set
 * applied. Tags are flags rather than a nesting stack, so a single close clears its style even
 * after two opens, and any other tag stays as literal text.
 */
using System.Collections.Generic;
using Xamarin.Forms;


namespace SelleLio.Extensions
{
    public static class StringExFormattedText
    {
        const string BoldOpen = "<b>";
        const string BoldClose = "</b>";
        const string ItalicsOpen = "<i>";
        const string ItalicsClose = "</i>";
        const string UnderlineOpen = "<u>";
        const string UnderlineClose = "</u>";

        public static FormattedString ToFormattedString(this string @this)
        {
            var formattedString = new FormattedString();
            // Enumerating ToSpans here runs the whole lazy token pipeline in one go.
            formattedString.Spans.AddRange(@this.ToSpans());
            return formattedString;
        }

        static IEnumerable<Span> ToSpans(this string @this)
        {
            // Split the input up into a list of Tokens to describe where the formatting/boundaries are
            var tokens = ((Token)new TextToken(@this)).Yield()
                              .SplitOutToken(BoldOpen, () => new FormatStartToken(TextFormat.Bold))
                              .SplitOutToken(BoldClose, () => new FormatEndToken(TextFormat.Bold))
                              .SplitOutToken(ItalicsOpen, () => new FormatStartToken(TextFormat.Italics))
                              .SplitOutToken(ItalicsClose, () => new FormatEndToken(TextFormat.Italics))
                              .SplitOutToken(UnderlineOpen, () => new FormatStartToken(TextFormat.Underline))
                              .SplitOutToken(UnderlineClose, () => new FormatEndToken(TextFormat.Underline));

            // convert those tokens into a list of spans with true/false for whether they're bolded or italicsed
            var format = TextFormat.None;
            // Example: "a<b>b</b>" becomes text "a", bold start, text "b", bold end, giving a
            // plain "a" span and a bold "b" span.
            foreach (var token in tokens)
            {
                switch (token.Type)
                {
                    // Text takes whatever formatting is active at this point in the sequence.
                    case TokenType.Text:
                        var textToken = (TextToken)token;
                        yield return BuildInlineForFormat(textToken.Text, format);
                        break;
                    // Both start and end tokens go through ApplyFormatting, which decides whether
                    // to set or clear their flag.
                    case TokenType.FormatStart:
                    case TokenType.FormatEnd:
                        var formatToken = (FormatToken)token;
                        format = formatToken.ApplyFormatting(format);
                        break;
                }
            }
        }

        /// <summary>
        /// Replaces each occurrence of rawToken inside text tokens with a token from factory, and
        /// passes already split format tokens through unchanged in their original order.
        /// </summary>
        static IEnumerable<Token> SplitOutToken(this IEnumerable<Token> tokens, string rawToken, System.Func<Token> factory)
        {
            foreach (var token in tokens)
            {
                if (token.Type == TokenType.Text)
                {
                    var textToken = (TextToken)token;
                    // StringSplitOptions.None keeps empty pieces so the piece count still marks
                    // where each tag sat; "<b>x" splits into "" and "x", giving a start token then
                    // text "x".
                    var textPieces = textToken.Text.Split(new[] { rawToken }, System.StringSplitOptions.None);
                    for (var i = 0; i < textPieces.Length; i++)
                    {
                        if (i > 0) // since we're splitting the input string, it'll have one less <token> than pieces
                            yield return factory();
                        // Empty pieces, from adjacent tags or a tag at either end, produce no text
                        // token and so no empty span.
                        if (textPieces[i] != string.Empty)
                            yield return new TextToken(textPieces[i]);
                    }
                }
                else
                    yield return token;
            }
        }

        /// <summary>
        /// Bold and italic are combined into FontAttributes with or, while underline sets
        /// TextDecorations directly.
        /// </summary>
        static Span BuildInlineForFormat(string text, TextFormat format)
        {
            var inline = new Span
            {
                Text = text
            };

            if ((format & TextFormat.Bold) == TextFormat.Bold)
                inline.FontAttributes |= FontAttributes.Bold;
            if ((format & TextFormat.Italics) == TextFormat.Italics)
                inline.FontAttributes |= FontAttributes.Italic;
            if ((format & TextFormat.Underline) == TextFormat.Underline)
                inline.TextDecorations = TextDecorations.Underline;

            return inline;
        }

        enum TokenType
        {
            Text,
            FormatStart,
            FormatEnd
        }

        abstract class Token
        {
            public TokenType Type { get; }

            public Token(TokenType type)
            {
                Type = type;
            }
        }

        /// <summary>
        /// Each format owns a distinct bit so several can be active at once; Bold with Underline is
        /// 5.
        /// </summary>
        [System.Flags]
        enum TextFormat
        {
            None = 0,
            Bold = 1 << 0,
            Italics = 1 << 1,
            Underline = 1 << 2
        }

        abstract class FormatToken : Token
        {
            public TextFormat Format { get; }

            public FormatToken(TokenType type, TextFormat textFormat) : base(type)
            {
                this.Format = textFormat;
            }

            public abstract TextFormat ApplyFormatting(TextFormat format);
        }

        class FormatStartToken : FormatToken
        {
            public FormatStartToken(TextFormat textFormat) : base(TokenType.FormatStart, textFormat) { }

            public override TextFormat ApplyFormatting(TextFormat format)
            {
                // Sets this token's flag and leaves the others as they are.
                return format | Format;
            }
        }

        class FormatEndToken : FormatToken
        {
            public FormatEndToken(TextFormat textFormat) : base(TokenType.FormatEnd, textFormat) { }

            public override TextFormat ApplyFormatting(TextFormat format)
            {
                // Clears only this token's flag; Bold|Italics (3) ending Bold gives Italics (2).
                return format & ~Format;
            }
        }

        class TextToken : Token
        {
            public string Text { get; }

            public TextToken(string text) : base(TokenType.Text)
            {
                Text = text;
            }
        }
    }
}
