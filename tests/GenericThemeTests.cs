/*
 * Loads Generic.xaml from the test output folder, picks the one style aimed at each control, and
 * gathers the element names and x:Name values under it; every expected part, state or type must be
 * among them.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Velvivel.Renteria.UI.Controls.Tests
{
    public class GenericThemeTests
    {
        static readonly XNamespace Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";

        /// <summary>
        /// Each control's default style must name the parts and states its code looks up, and use
        /// the library's types that only a template starts.
        /// </summary>
        [Theory]
        [InlineData("Accordion", "ItemsPresenter", "AccordionPanel")]
        [InlineData("AccordionItem", "PART_Header", "Selected", "Unselected")]
        [InlineData("ClearButtonTextBox", "PART_ClearButton", "PART_ContentHost")]
        [InlineData("HorizontalToggleSwitch", "Checked", "Unchecked", "HorizontalToggleVSM", "HorizontalTogglePanel")]
        [InlineData("SITextBox", "PART_ContentHost")]
        [InlineData("TextBoxSlider", "PART_TextBox", "NotEditing", "Dragging", "Typing")]
        public void StyleNamesWhatTheControlLooksUp(string control, params string[] names)
        {
            var theme = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Generic.xaml"));
            // Only direct children of the root are searched; Single fails the test if no style, or
            // more than one, targets the control.
            var style = theme.Root.Elements()
                .Single(e => e.Name.LocalName == "Style" && (string)e.Attribute("TargetType") == "local:" + control);
            // Type names and x:Name values share one list, so AccordionPanel and PART_Header are
            // checked the same way.
            var found = style.Descendants()
                .SelectMany(e => new[] { e.Name.LocalName, (string)e.Attribute(Xaml + "Name") })
                .ToList();
            Assert.All(names, name => Assert.Contains(name, found));
        }
    }
}
