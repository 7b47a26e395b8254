using System.ComponentModel;

using System.Windows;
using System;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using Tobii.QuavaRia.Utilities;

namespace Tobii.QuavaRia.Server.Presentation
{
	/// <summary>
	/// View model (part of MVVM) of a message box.
	/// </summary>
	internal class TecMessageBoxViewModel : INotifyPropertyChanged
	{
		#region Public Properties

		/// <summary>
		/// The message box caption.
		/// </summary>
		public string Caption
		{
			get
			{
				return this._caption;
			}
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					throw new ArgumentNullException("value");
				}
				
				this._caption = value;
				this.OnPropertyChanged("Caption");
			}
		}

		/// <summary>
		/// The message box message.
		/// </summary>
		public string Message
		{
			get
			{
				return this._message;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				
				this._message = value;
				this.OnPropertyChanged("Message");
			}
		}

		/// <summary>
		/// The message box details text.
		/// </summary>
		public string Details
		{
			get
			{
				return this._details;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				
				this._details = value;
				this.OnPropertyChanged("Details");
			}
		}

		/// <summary>
		/// The message box image.
		/// </summary>
		public BitmapSource Image 
		{
			get
			{
				return this._image;
			}
			set
			{
				if(value == null)
				{
					throw new ArgumentNullException("value");
				}
				
				this._image = value;
				this.OnPropertyChanged("Image");
			}
		}
				
		/// <summary>
		/// The color of the indicator which visualizes the exclamation mark icons color.
		/// </summary>
		public Color IndicatorColor
		{
			get
			{
				return this._indicatorColor;
			}
			set
			{
				this._indicatorColor = value;
				this.OnPropertyChanged("IndicatorColor");
			}
		}

		/// <summary>
		/// Determines if the message box supports quenching.
		/// True if quenching supported.
		/// False if not.
		/// </summary>
		public bool EnableQuenching
		{
			get
			{
				return this._enableQuenching;
			}
			set
			{
				this._enableQuenching = value;
				this.OnPropertyChanged("EnableQuenching");
				this.OnPropertyChanged("QuenchVisibility");
			}
		}
		
		/// <summary>
		/// Visibility of the Message Box quench.
		/// Visible if quenching is enabled.
		/// Collapsed if not.
		/// </summary>
		public Visibility QuenchVisibility
		{
			get
			{
				if (this._enableQuenching == false)
				{
					return Visibility.Collapsed;
				}
				else
				{
					return Visibility.Visible;
				}
			}
		}
		
		/// <summary>
		/// Indicates the quench state.
		/// True if quenching selected.
		/// False if not.
		/// </summary>
		public bool Quench
		{
			get
			{
				return this._quench;	
			}
			set
			{
				this._quench = value;
				this.OnPropertyChanged("Quench");
			}
		}
		
		#endregion

		#region Public Events
		
		/// <summary>
		/// Occurs when a property value changes.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged; 
		
		#endregion	
		
		#region Protected Methods
		
		/// <summary>
		/// Raises the <see cref="PropertyChanged"/> event.
		/// </summary>
		/// <param name="propertyName">The name of the property which values has been changed</param>
		protected void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventArgs eventArgs = new PropertyChangedEventArgs(propertyName);
			_eventHelper.Fire(this.PropertyChanged, this, eventArgs);
		}
		
		#endregion
		
		#region Private Fields

		private string _caption = string.Empty;
		private string _message = string.Empty;
		private string _details = string.Empty;
		private BitmapSource _image;
		private Color _indicatorColor = Colors.White;
		
		private bool _enableQuenching = false;
		private bool _quench = false;
		
		private readonly EventHelper _eventHelper = new EventHelper();
		
		#endregion
		
		#region Constructor	
		
		/// <summary>
		/// Initializes a new instance of the <see cref="TecMessageBoxViewModel"/> class. 
		/// </summary>
		public TecMessageBoxViewModel()
		{
		}
		
		#endregion
	}
}
