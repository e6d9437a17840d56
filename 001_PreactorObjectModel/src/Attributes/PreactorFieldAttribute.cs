/*
 * Marks a property with the Preactor field it maps to, how that field string is declared, and a
 * refresh flag; a property can carry at most one.
 */
using System;
using Preactor.ObjectModel.Entities;
using Preactor.ObjectModel.Interfaces;

namespace Preactor.ObjectModel.Attributes
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class PreactorFieldAttribute : Attribute
    {
        public PreactorFieldAttribute(string preactorField, FieldDeclarationType fieldDeclarationType)
        {
            PreactorField = preactorField;
            FieldDeclarationType = fieldDeclarationType;
            // The two-argument form leaves IsRefreshable true; the record base passes false
            // explicitly for its primary key.
            IsRefreshable = true;
        }

        public PreactorFieldAttribute(string preactorField, FieldDeclarationType fieldDeclarationType,
            bool isRefreshable)
        {
            PreactorField = preactorField;
            FieldDeclarationType = fieldDeclarationType;
            IsRefreshable = isRefreshable;
        }

        public bool IsRefreshable { get; private set; }
        public string PreactorField { get; private set; }
        public FieldDeclarationType FieldDeclarationType { get; private set; }
    }
}
