// Stand-in for SimpleMvvmToolkit.Lite (third-party MVVM library, no package served): the helper
// that turns a property lambda into the property's name.
using System.Linq.Expressions;

namespace SimpleMvvmToolkit.Lite
{
    public static class PropertyNames
    {
        /// <summary>
        /// The name of the member that x => x.Member reads; a boxed value type is unwrapped first.
        /// </summary>
        public static string Of(LambdaExpression property)
        {
            Expression body = property.Body;
            if (body is UnaryExpression unary)
            {
                body = unary.Operand;
            }
            return ((MemberExpression)body).Member.Name;
        }
    }
}
