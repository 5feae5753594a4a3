// Stand-in for the WPF bindings of the dialog windows: reads, by reflection, the properties a person
// sees on a dialog's view model and on its child views, and sets them as a person typing or picking.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Waf.Applications;
using System.Windows.Input;

namespace TextShell
{
    /// <summary>
    /// The properties a person sees on a view model: the public properties declared in the view
    /// model's own assembly (the module's), so the framework's plumbing (View, OpenCloseDataModel)
    /// stays out. A property holding a view stands for a child view: its DataContext view model
    /// is shown (and searched) below it.
    /// </summary>
    public static class TViewModelReflector
    {
        #region Constants

        /// <summary>
        /// Indent of one level of child views.
        /// </summary>
        private const string C_Indent = "  ";

        /// <summary>
        /// At most so many items of a collection are listed.
        /// </summary>
        private const int C_MaxItems = 20;

        #endregion

        #region Public Methods

        /// <summary>
        /// The lines a person sees, as (key, text) pairs: key = the property path, text = the line.
        /// </summary>
        public static List<KeyValuePair<string, string>> Describe(object aViewModel)
        {
            List<KeyValuePair<string, string>> lLines = new List<KeyValuePair<string, string>>();
            Describe(aViewModel, string.Empty, string.Empty, lLines);
            return lLines;
        }

        /// <summary>
        /// The view model and the view models of its child views, dialog first, depth first.
        /// </summary>
        public static List<object> ViewModels(object aViewModel)
        {
            List<object> lList = new List<object>();
            CollectViewModels(aViewModel, lList);
            return lList;
        }

        /// <summary>
        /// The visible properties of a view model.
        /// </summary>
        public static IEnumerable<PropertyInfo> VisibleProperties(object aViewModel)
        {
            Type lType = aViewModel.GetType();
            return lType.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                        .Where(p => p.GetIndexParameters().Length == 0 && p.CanRead
                                    && p.DeclaringType.Assembly == lType.Assembly)
                        .OrderBy(p => p.MetadataToken);
        }

        /// <summary>
        /// Finds the property aName (case-insensitive) on the view model, then on its child views.
        /// </summary>
        public static PropertyInfo FindProperty(object aViewModel, string aName, out object aOwner)
        {
            // "ChildView.Property": the property of that child view's view model.
            int lDot = aName.IndexOf('.');
            if (lDot > 0)
            {
                object lChildOwner;
                PropertyInfo lChild = FindProperty(aViewModel, aName.Substring(0, lDot), out lChildOwner);
                IView lChildView = lChild == null ? null : lChild.GetValue(lChildOwner, null) as IView;
                if (lChildView == null || lChildView.DataContext == null)
                {
                    aOwner = null;
                    return null;
                }
                return FindProperty(lChildView.DataContext, aName.Substring(lDot + 1), out aOwner);
            }
            foreach (object lViewModel in ViewModels(aViewModel))
            {
                PropertyInfo lProperty = VisibleProperties(lViewModel).FirstOrDefault(
                    p => string.Equals(p.Name, aName, StringComparison.OrdinalIgnoreCase));
                if (lProperty != null)
                {
                    aOwner = lViewModel;
                    return lProperty;
                }
            }
            aOwner = null;
            return null;
        }

        /// <summary>
        /// Sets the property aName (dialog first, then child views) from the text a person typed.
        /// Returns null when set, else why not.
        /// </summary>
        public static string SetProperty(object aViewModel, string aName, string aText)
        {
            object lOwner;
            PropertyInfo lProperty = FindProperty(aViewModel, aName, out lOwner);
            if (lProperty == null)
            {
                return "no field " + aName;
            }
            MethodInfo lSetter = lProperty.GetSetMethod();
            if (lSetter == null)
            {
                return lProperty.Name + " is read-only";
            }
            object lValue;
            if (!TryConvert(aText, lProperty.PropertyType, out lValue))
            {
                return "'" + aText + "' is not a value for " + lProperty.Name;
            }
            lProperty.SetValue(lOwner, lValue, null);
            return null;
        }

        /// <summary>
        /// Reads a bool property (e.g. IsOkEnable / IsOKEnable) when the view model has one.
        /// </summary>
        public static bool? GetBool(object aViewModel, params string[] aNames)
        {
            foreach (string lName in aNames)
            {
                PropertyInfo lProperty = aViewModel.GetType().GetProperty(lName, BindingFlags.Public | BindingFlags.Instance);
                if (lProperty != null && lProperty.PropertyType == typeof(bool))
                {
                    return (bool)lProperty.GetValue(aViewModel, null);
                }
            }
            return null;
        }

        /// <summary>
        /// A short text for a value: strings as they are, simple values by ToString, commands by
        /// state, collections by count, other objects by their simple properties.
        /// </summary>
        public static string Format(object aValue)
        {
            if (aValue == null)
            {
                return "(none)";
            }
            if (aValue is string)
            {
                return (string)aValue;
            }
            if (aValue is ICommand)
            {
                return ((ICommand)aValue).CanExecute(null) ? "[button]" : "[button, disabled]";
            }
            if (IsSimple(aValue.GetType()))
            {
                return Convert.ToString(aValue, CultureInfo.InvariantCulture);
            }
            if (aValue is IEnumerable)
            {
                return ((IEnumerable)aValue).Cast<object>().Count() + " items";
            }
            return string.Join(" ", SimpleProperties(aValue).Select(p => p.Key + "=" + p.Value));
        }

        /// <summary>
        /// A one-line text for a collection item: its Name (and Status and Message when it has them),
        /// its own ToString, or its simple properties.
        /// </summary>
        public static string Brief(object aItem)
        {
            if (aItem == null || aItem is string || IsSimple(aItem.GetType()))
            {
                return Format(aItem);
            }
            List<KeyValuePair<string, string>> lProperties = SimpleProperties(aItem);
            string lName = lProperties.Where(p => p.Key == "Name").Select(p => p.Value).FirstOrDefault();
            if (lName != null)
            {
                string lText = lName;
                foreach (string lExtra in new[] { "Status", "Message" })
                {
                    string lValue = lProperties.Where(p => p.Key == lExtra).Select(p => p.Value).FirstOrDefault();
                    if (!string.IsNullOrEmpty(lValue) && lValue != "Null" && lValue != "(none)")
                    {
                        lText += " | " + lValue;
                    }
                }
                return lText;
            }
            MethodInfo lToString = aItem.GetType().GetMethod("ToString", Type.EmptyTypes);
            if (lToString != null && lToString.DeclaringType != typeof(object))
            {
                return aItem.ToString();
            }
            return string.Join(" ", lProperties.Select(p => p.Key + "=" + p.Value));
        }

        #endregion

        #region Private Methods

        private static void Describe(object aViewModel, string aPath, string aIndent, List<KeyValuePair<string, string>> aLines)
        {
            if (aViewModel == null)
            {
                return;
            }
            foreach (PropertyInfo lProperty in VisibleProperties(aViewModel))
            {
                string lKey = aPath + lProperty.Name;
                object lValue = lProperty.GetValue(aViewModel, null);
                if (lValue is IView)
                {
                    TTextView lTextView = lValue as TTextView;
                    string lTitle = lTextView != null ? " (" + lTextView.Title + ")" : string.Empty;
                    aLines.Add(new KeyValuePair<string, string>(lKey, aIndent + lProperty.Name + ":" + lTitle));
                    Describe(((IView)lValue).DataContext, lKey + ".", aIndent + C_Indent, aLines);
                    continue;
                }
                if (lValue is IEnumerable && !(lValue is string))
                {
                    List<object> lItems = ((IEnumerable)lValue).Cast<object>().ToList();
                    aLines.Add(new KeyValuePair<string, string>(lKey, aIndent + lProperty.Name + ": " + lItems.Count + " items"));
                    for (int i = 0; i < lItems.Count && i < C_MaxItems; i++)
                    {
                        aLines.Add(new KeyValuePair<string, string>(lKey + "[" + i + "]", aIndent + C_Indent + "- " + Brief(lItems[i])));
                    }
                    continue;
                }
                if (typeof(ICommand).IsAssignableFrom(lProperty.PropertyType))
                {
                    aLines.Add(new KeyValuePair<string, string>(lKey, aIndent + lProperty.Name + " " + Format(lValue)));
                    continue;
                }
                string lText = Format(lValue).Replace("\r\n", "\n");
                string[] lParts = lText.Split('\n');
                string lHead = aIndent + lProperty.Name + ": ";
                aLines.Add(new KeyValuePair<string, string>(lKey, lHead + lParts[0]));
                for (int i = 1; i < lParts.Length; i++)
                {
                    aLines.Add(new KeyValuePair<string, string>(lKey + "#" + i, new string(' ', lHead.Length) + lParts[i]));
                }
            }
            // What the view itself draws beyond the bound properties (e.g. a highlight).
            TTextView lView = null;
            PropertyInfo lViewProperty = aViewModel.GetType().GetProperty("View", BindingFlags.Public | BindingFlags.Instance);
            if (lViewProperty != null)
            {
                lView = lViewProperty.GetValue(aViewModel, null) as TTextView;
            }
            if (lView != null)
            {
                int lIndex = 0;
                foreach (string lLine in lView.Render())
                {
                    aLines.Add(new KeyValuePair<string, string>(aPath + "(view)" + lIndex++, aIndent + lLine));
                }
            }
        }

        private static void CollectViewModels(object aViewModel, List<object> aList)
        {
            if (aViewModel == null || aList.Contains(aViewModel))
            {
                return;
            }
            aList.Add(aViewModel);
            foreach (PropertyInfo lProperty in VisibleProperties(aViewModel))
            {
                IView lView = lProperty.GetValue(aViewModel, null) as IView;
                if (lView != null)
                {
                    CollectViewModels(lView.DataContext, aList);
                }
            }
        }

        private static bool IsSimple(Type aType)
        {
            Type lType = Nullable.GetUnderlyingType(aType) ?? aType;
            return lType.IsPrimitive || lType.IsEnum || lType == typeof(decimal) || lType == typeof(DateTime) || lType == typeof(Guid);
        }

        private static List<KeyValuePair<string, string>> SimpleProperties(object aValue)
        {
            return aValue.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                         .Where(p => p.GetIndexParameters().Length == 0 && p.CanRead
                                     && (p.PropertyType == typeof(string) || IsSimple(p.PropertyType)))
                         .OrderBy(p => p.MetadataToken)
                         .Select(p => new KeyValuePair<string, string>(p.Name, Format(p.GetValue(aValue, null))))
                         .ToList();
        }

        private static bool TryConvert(string aText, Type aType, out object aValue)
        {
            aValue = null;
            Type lType = Nullable.GetUnderlyingType(aType) ?? aType;
            string lText = aText ?? string.Empty;
            try
            {
                if (lType == typeof(string) || lType == typeof(object))
                {
                    aValue = lText;
                    return true;
                }
                if (lType == typeof(bool))
                {
                    string lLower = lText.Trim().ToLowerInvariant();
                    if (lLower == "true" || lLower == "yes" || lLower == "1" || lLower == "on")
                    {
                        aValue = true;
                        return true;
                    }
                    if (lLower == "false" || lLower == "no" || lLower == "0" || lLower == "off")
                    {
                        aValue = false;
                        return true;
                    }
                    return false;
                }
                if (lType.IsEnum)
                {
                    aValue = Enum.Parse(lType, lText.Trim(), true);
                    return true;
                }
                if (IsSimple(lType))
                {
                    aValue = Convert.ChangeType(lText.Trim(), lType, CultureInfo.InvariantCulture);
                    return true;
                }
            }
            catch (FormatException)
            {
            }
            catch (ArgumentException)
            {
            }
            catch (OverflowException)
            {
            }
            return false;
        }

        #endregion
    }
}
