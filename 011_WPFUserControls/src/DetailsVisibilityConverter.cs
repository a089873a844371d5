/*
 * Maps a string to Visibility for the status panel's details link: null, empty or non-string
 * values give Hidden, anything else Visible.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Windows;

namespace WPFUserControls
{
	/// <summary>
	/// Converter class to hide details when there's no data
	/// </summary>
	public class DetailsVisibilityConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Hidden rather than Collapsed keeps the link's space in the layout.
			if (string.IsNullOrEmpty(value as string))
				return Visibility.Hidden;
			else
				return Visibility.Visible;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
