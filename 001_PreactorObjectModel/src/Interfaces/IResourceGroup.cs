/*
 * Declares a named resource group whose members are exposed both as names and as typed resource
 * objects.
 */
using System.Collections.Generic;

namespace Preactor.ObjectModel.Interfaces
{
    public interface IResourceGroup<T>: IPreactorRecord
    {
        #region properties

        string Name { get; set; }

        IEnumerable<string> ResourceNames { get; }

        IEnumerable<T> Resources{ get; set; }

        #endregion properties
    }
}
