// Stand-in for the WPF Application Framework's (WAF) Model and DataModel base classes: change
// notification by property name and by property lambda.
using System.ComponentModel;
using System.Linq.Expressions;

namespace System.Waf.Foundation
{
    /// <summary>
    /// Base class for models that raise PropertyChanged.
    /// </summary>
    [Serializable]
    public abstract class Model : INotifyPropertyChanged
    {
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string aPropertyName)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(aPropertyName));
        }

        protected void RaisePropertyChanged<T>(Expression<Func<T>> aPropertyExpression)
        {
            RaisePropertyChanged(PropertyName(aPropertyExpression));
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChangedEventHandler lHandler = PropertyChanged;
            if (lHandler != null)
            {
                lHandler(this, e);
            }
        }

        /// <summary>
        /// The name of the property a lambda such as () => Name reads.
        /// </summary>
        public static string PropertyName<T>(Expression<Func<T>> aPropertyExpression)
        {
            Expression lBody = aPropertyExpression.Body;
            if (lBody is UnaryExpression)
            {
                lBody = ((UnaryExpression)lBody).Operand;
            }
            return ((MemberExpression)lBody).Member.Name;
        }
    }
}

namespace System.Waf.Applications
{
    /// <summary>
    /// Base class for data models bound by views.
    /// </summary>
    [Serializable]
    public abstract class DataModel : System.Waf.Foundation.Model
    {
    }
}
