/*
 * Provides INotifyPropertyChanged for view models, with a string-based raise and an
 * expression-based overload that reads the property name from a lambda such as () => Name.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.Serialization;

namespace Tobii.GazeSelection.Common
{
    /// <summary>
    /// This is a base class for a view model and contains some general properties and methods for:
    /// - property change notification 
    /// </summary>
    [DataContract]
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        protected void NotifyPropertyChanged<TProperty>(Expression<Func<TProperty>> property)
        {
            var lambda = (LambdaExpression)property;
            MemberExpression memberExpression;

            // A conversion node wraps the member access when the lambda's result is converted, for
            // instance a value-type property boxed to object; any body that is not a member access
            // makes the cast throw InvalidCastException.
            if (lambda.Body is UnaryExpression)
            {
                var unaryExpression = (UnaryExpression)lambda.Body;
                memberExpression = (MemberExpression)((UnaryExpression)unaryExpression).Operand;
            }
            else
            {
                memberExpression = (MemberExpression)lambda.Body;
            }

            NotifyPropertyChanged(memberExpression.Member.Name);
        }
    }
}
