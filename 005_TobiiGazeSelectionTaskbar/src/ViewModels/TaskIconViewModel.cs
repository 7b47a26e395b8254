/*
 * Describes a task icon by id and maximum size, serialized through a data contract with an empty
 * namespace. Every constructor leads to the three-argument one. That constructor uses the sample
 * id when running inside a designer and replaces any size whose magnitude is below 1.0 with the
 * default.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Windows;
using Tobii.GazeSelection.Common;

namespace Tobii.GazeSelection.Taskbar.ViewModels
{
    [DataContract( Namespace = "" )]
    public class TaskIconViewModel : ViewModelBase
    {
        #region Constructors
        private const double DefaultMaxWidth = 35.0;
        private const double DefaultMaxHeight = 30.0;

        public TaskIconViewModel() : this( DefaultIconId() )
        {
        }

        public TaskIconViewModel( string iconId ) : this( iconId, DefaultMaxWidth, DefaultMaxHeight )
        {
        }

        public TaskIconViewModel( string iconId, double maxWidth, double maxHeight )
        {
            Id = DesignerProperties.GetIsInDesignMode(new DependencyObject()) ? DefaultIconId() : iconId;
            // Only the magnitude is tested, so 0.5 or -0.9 becomes the default of 35 while -5 is
            // kept as given; the same rule applies to the height with 30.
            MaxWidth = Math.Abs(maxWidth) < 1.0 ? DefaultMaxWidth : maxWidth;
            MaxHeight = Math.Abs(maxHeight) < 1.0 ? DefaultMaxHeight : maxHeight;
        }
        #endregion

        #region Properties
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public double MaxWidth { get; set; }

        [DataMember]
        public double MaxHeight { get; set; }
        #endregion

        /// <summary>
        /// The fallback id is used both by the parameterless constructor and in design mode.
        /// </summary>
        private static string DefaultIconId()
        {
            return "SampleIcon";
        }
    }
}
