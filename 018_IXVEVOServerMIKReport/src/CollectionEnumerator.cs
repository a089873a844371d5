/*
 * WPF value converter whose Convert ignores the bound value, target type, parameter and culture
 * and returns ReportUtils.GetAllCollectionNames(); ConvertBack always throws
 * NotSupportedException, so it fits one-way bindings only.
 */
using IXVEVO.Server.MIK.Logger;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace IXVEVO.Server.MIK.Report
{
    public class CollectionEnumerator : IValueConverter
    {

		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return ReportUtils.GetAllCollectionNames();
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}

		#endregion
    }
}
