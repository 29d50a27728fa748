/*
 * Turns a bool into one of two strings taken from the binding parameter, written as
 * "whenTrue|whenFalse", and turns those strings back into a bool. Both directions split the
 * parameter on '|' and return null when the parameter is empty or is not a string.
 */
using System;
using System.Windows.Data;

namespace Caldelor.Terminology
{
    public class BoolToValuesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {         
            string stringParameter = parameter as string;
            if (!String.IsNullOrEmpty(stringParameter))
            {
                string[] parameters = stringParameter.Split('|');
                // The value must be a bool, since the cast throws for anything else. The parameter
                // needs at least one '|'. For example, with "Yes|No" and false, the result is
                // parameters[1], "No".
                bool boolValue = (bool)value;
                if (!boolValue)
                {
                    return parameters[1];
                }
                else
                {
                    return parameters[0];
                }
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
          System.Globalization.CultureInfo culture)
        {         
            string stringParameter = parameter as string;
            if (!String.IsNullOrEmpty(stringParameter))
            {
                string[] parameters = stringParameter.Split('|');
                string stringValue = value as string;
               
                // The comparison is exact and case-sensitive. If both halves are equal, the first
                // match wins and gives true. A string that matches neither half falls through to
                // null.
                if (stringValue == parameters[0])
                {
                    return true;
                }
                else if (stringValue == parameters[1])
                {
                    return false;
                }
            }
            return null;
        }
    }
}
