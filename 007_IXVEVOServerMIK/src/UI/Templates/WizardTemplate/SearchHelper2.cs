/*
 * Search box helpers of the wizard (the WPF counterpart of 012's SearchHelper): walk a page's visual
 * tree, mark the searched text inside a TextBlock, and put a TextBlock back to its plain text.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace IXVEVO.Server.MIK.UI.Templates.WizardTemplate
{
    public static class SearchHelper2
    {
        /// <summary>
        /// Walks depth-first in pre-order: each child is yielded before its own descendants,
        /// through one nested iterator per tree level. A null parent yields nothing.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null) yield break;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T found) yield return found;
                foreach (T descendant in FindVisualChildren<T>(child)) yield return descendant;
            }
        }

        public static void HighLightControlText(UIElement element, string searchText)
        {
            TextBlock textBlock = element as TextBlock;
            // Tagged TextBlocks and empty searches are left as they are; GetOriginalBackground
            // skips tagged blocks the same way.
            if (textBlock == null || textBlock.Tag != null || string.IsNullOrEmpty(searchText))
            {
                return;
            }
            // Text is captured before Inlines.Clear so the whole string is there to rebuild from.
            string text = textBlock.Text;
            textBlock.Inlines.Clear();
            int start = 0, index;
            // Case-insensitive, e.g. text "Boot order" with search "o" gives runs "B", yellow "o",
            // yellow "o", "t ", yellow "o", "rder".
            while ((index = text.IndexOf(searchText, start, StringComparison.OrdinalIgnoreCase)) >= 0)
            {
                if (index > start) textBlock.Inlines.Add(new Run(text.Substring(start, index - start)));
                textBlock.Inlines.Add(new Run(text.Substring(index, searchText.Length)) { Background = Brushes.Yellow });
                // Moving past the whole match leaves overlapping matches unmarked, e.g. "aa" in
                // "aaa" marks only the first two letters.
                start = index + searchText.Length;
            }
            if (start < text.Length) textBlock.Inlines.Add(new Run(text.Substring(start)));
        }

        public static void GetOriginalBackground(UIElement element)
        {
            TextBlock textBlock = element as TextBlock;
            if (textBlock == null || textBlock.Tag != null)
            {
                return;
            }
            string text = textBlock.Text;
            textBlock.Inlines.Clear();
            // A single plain Run takes the place of the highlighted runs and keeps the same text.
            textBlock.Inlines.Add(new Run(text));
        }
    }
}
