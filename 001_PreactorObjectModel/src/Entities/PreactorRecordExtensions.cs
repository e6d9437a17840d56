/*
 * Extension methods turn a lambda that names a member of a PreactorRecord into that member's name,
 * then read or write the value through the record's string-keyed GetValue or SetValue. The two
 * public Set overloads are marked obsolete and forward the same way.
 */
using System;
using System.Linq.Expressions;

namespace Preactor.ObjectModel.Entities
{
    public static class PreactorRecordExtensions
    {
		[Obsolete("Not used anymore. Use the default property setter.")]
        public static void Set<T, TKey>(this T record, Expression<Func<T, TKey>> keySelector, object value) where T : PreactorRecord
        {
            // The selector body must be a direct member access such as r => r.Name; any other
            // expression makes this cast throw InvalidCastException.
            var fieldName = ((MemberExpression)keySelector.Body).Member.Name;
            record.SetValue(fieldName, value);
        }
		
	    [Obsolete("Not used anymore. Use the default property setter.")]
        public static void Set<T>(this T record, string propertyName, object value) where T : PreactorRecord
		{
			record.SetValue(propertyName, value);
		}

		internal static object GetValue<T, TKey>(this T record, Expression<Func<T, TKey>> keySelector) where T : PreactorRecord
        {
            var fieldName = ((MemberExpression)keySelector.Body).Member.Name;
            return record.GetValue(fieldName);           
        }
        internal static void SetValue<T, TKey>(this T record, Expression<Func<T, TKey>> keySelector, object value) where T : PreactorRecord
        {
            var fieldName = ((MemberExpression)keySelector.Body).Member.Name;
            record.SetValue(fieldName, value);         
        }      
    }
}
