/*
 * Makes new copies of WPF text inlines so that content can be shown in a second text container.
 * Runs and line breaks are copied, spans are copied recursively together with their children, and
 * any other inline type is dropped.
 */
using System.Collections.Generic;
using System.Windows.Documents;

namespace x.common.WPF.Tools
{
	public static class InlineHelper
	{
		public static IEnumerable<Inline> CloneInlines(IEnumerable<Inline> inlines)
		{
			foreach(var inline in inlines)
			{
				var newInline = CloneInline(inline);
				if(newInline != null)
				{
					yield return newInline;
				}
			}
		}

		/// <summary>
		/// Returns null for unsupported inline types, so callers skip them. Only the listed
		/// formatting properties are carried over.
		/// </summary>
		public static Inline? CloneInline(Inline inline)
		{
			Inline? newInline = null;
			if(inline is Run run)
			{
				newInline = new Run(run.Text)
				{
					Background = run.Background,
					BaselineAlignment = run.BaselineAlignment,
					FontFamily = run.FontFamily,
					FontStretch = run.FontStretch,
					FontSize = run.FontSize,
					FontStyle = run.FontStyle,
					FontWeight = run.FontWeight,
					Foreground = run.Foreground,
					TextDecorations = run.TextDecorations,
					TextEffects = run.TextEffects
				};
			}
			else if(inline is Span span)
			{
				// Span subclasses such as Hyperlink also end up here and become a plain Span,
				// losing their own behaviour.
				var newSpan = new Span
				{
					Background = span.Background,
					FontFamily = span.FontFamily,
					FontSize = span.FontSize,
					FontStretch = span.FontStretch,
					FontStyle = span.FontStyle,
					FontWeight = span.FontWeight,
					Foreground = span.Foreground,
					TextDecorations = span.TextDecorations,
					TextEffects = span.TextEffects
				};

				foreach(var subInline in span.Inlines)
				{
					var innerInline = CloneInline(subInline);
					if(innerInline != null)
					{
						newSpan.Inlines.Add(innerInline);
					}
				}

				newInline = newSpan;
			}
			else if(inline is LineBreak)
			{
				newInline = new LineBreak();
			}

			return newInline;
		}
	}
}
