/*
 * Builds the selection-method resource dictionary in two steps. It first merges one of two brush
 * dictionaries from this assembly's Resources folder, chosen by whether the running OS has Windows
 * 8 capabilities. It then loads its own XAML through InitializeComponent.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ZalreRia.SharedComponents.Extensions;

namespace Tobii.GazeSelection.SelectionMethods
{
    public partial class SelectionMethodsResourceDictionary : ResourceDictionary
    {
        public SelectionMethodsResourceDictionary()
        {
            // Get the correct brushes for the OS we are running
            var uriString = Environment.OSVersion.HasWindows8Capabilities()
                                ? "pack://application:,,,/Tobii.GazeSelection.SelectionMethods;component/Resources/Win8Brushes.xaml"
                                : "pack://application:,,,/Tobii.GazeSelection.SelectionMethods;component/Resources/Brushes.xaml";

            MergedDictionaries.Add(new ResourceDictionary { Source = new Uri(uriString) });

            InitializeComponent();
        }
    }
}
