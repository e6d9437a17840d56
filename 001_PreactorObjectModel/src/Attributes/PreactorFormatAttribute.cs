/*
 * Names the Preactor format a class stands for; a class can carry at most one, as in "Resource
 * Group".
 */
using System;

namespace Preactor.ObjectModel.Attributes
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class PreactorFormatAttribute : Attribute
    {
        public PreactorFormatAttribute(string formatName)
        {
            FormatName = formatName;
        }

        public string FormatName { get; private set; }
    }
}
