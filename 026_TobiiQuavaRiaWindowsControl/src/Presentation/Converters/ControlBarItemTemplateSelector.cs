using Tobii.QuavaRia.WindowsControl.Commands;
using Tobii.QuavaRia.WindowsControl.PresentationLogic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Tobii.QuavaRia.WindowsControl.Presentation.Converters
{
    /// <summary>
    /// Selector to choose between different types of items that needs to be displayed in the ControlBar.
    /// </summary>
    public class ControlBarItemTemplateSelector : DataTemplateSelector 
    {
    	/// <summary>
    	/// Selects a template based on the incoming item.
    	/// </summary>
    	/// <param name="item">The item.</param>
    	/// <param name="container">The container.</param>
    	/// <returns></returns>
    	public override DataTemplate SelectTemplate(object item, DependencyObject container) 
    	{
    		// The container is needed to look up templates through its resource chain, so the keys
    		// must be visible from the ItemsControl, as the window resources are.
    		FrameworkElement element = container as FrameworkElement;
    		if(item is SelectableCommandGroup)
    		{
    			return (DataTemplate)element.FindResource("selectableCommandGroupTemplate");
    		}
    		else if(item is RoutedCommand)
    		{
    			return (DataTemplate)element.FindResource("commandTemplate");
    		}
			else if(item is ControlbarMenuItems)
			{
				// Of the menu item values, only AddSign gets a template; the others fall
				// through to the default selection.
				var menuItem = (ControlbarMenuItems)item;
				if(menuItem == ControlbarMenuItems.AddSign)
					return (DataTemplate)element.FindResource("addSignTemplate");
			}
    		
    		// The base selector returns null, so WPF shows the item with its default presentation.
    		return base.SelectTemplate(item, container);
        }
    }
}
