/*
 * Raises property-change notifications from a lambda such as () => IsBusy instead of a string. The
 * lambda's member name is extracted and passed to OnPropertyChanged, so renaming the property
 * keeps the notification in step.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace BelleVex.SA.ViewModels.Base
{
    public abstract class ExtendedBindableObject : BindableObject
    {
        public void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            var name = GetMemberInfo(property).Name;
            OnPropertyChanged(name);
        }

        private MemberInfo GetMemberInfo(Expression expression)
        {
            MemberExpression operand;
            LambdaExpression lambda = (LambdaExpression)expression;
            // A conversion node wrapping the member is unwrapped first. Any body that is not a
            // member access fails the cast with InvalidCastException.
            if (lambda.Body is UnaryExpression)
            {
                UnaryExpression unaryExpression = (UnaryExpression)(lambda.Body);
                operand = (MemberExpression)unaryExpression.Operand;
            }
            else
            {
                operand = (MemberExpression)lambda.Body;
            }

            return operand.Member;
        }
    }
}
