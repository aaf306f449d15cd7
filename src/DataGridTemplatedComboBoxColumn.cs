/*
 * A DataGridComboBoxColumn that copies its ItemTemplate onto the ComboBox built by the base class,
 * for both the display cell and the editing cell.
 */
using System.Windows;
using System.Windows.Controls;

namespace Velvivel.Renteria.UI.Controls
{
    public class DataGridTemplatedComboBoxColumn : DataGridComboBoxColumn
    {
        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public static readonly DependencyProperty ItemTemplateProperty =
            DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(DataGridTemplatedComboBoxColumn));
                
        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            // Expects the base to return a ComboBox. The template is read when the cell is
            // generated, so a later change reaches only cells generated afterwards.
            ComboBox comboBox = (ComboBox)base.GenerateElement(cell, dataItem);
            comboBox.ItemTemplate = ItemTemplate;
            return comboBox;
        }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            ComboBox comboBox = (ComboBox)base.GenerateEditingElement(cell, dataItem);
            comboBox.ItemTemplate = ItemTemplate;
            return comboBox;
        }
    }
}
