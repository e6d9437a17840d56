/*
 * Exposes typed shortcuts on the object model for operations, resources, resource groups and
 * secondary constraints. Each one passes its interface type to GetRecord, GetAllRecords or
 * GetRecordByName, so it depends on that interface's registration and on the object model having
 * been loaded.
 */
using Preactor.ObjectModel.Interfaces;
using System.Collections.Generic;

namespace Preactor.ObjectModel.Utilities
{
    public static class PreactorObjectModelExtensions
    {
        //IOperation methods
        public static IOperation GetOperation(this PreactorObjectModel preactorObjectModel, int recordNumber)
        {
            // The record number is turned into a key by reading the Id field, then served from the
            // cache.
            return preactorObjectModel.GetRecord<IOperation>(recordNumber);
        }

        public static IOperation GetOperation(this PreactorObjectModel preactorObjectModel, PrimaryKey pk)
        {
            return preactorObjectModel.GetRecord<IOperation>(pk);
        }

        public static IEnumerable<IOperation> GetAllOperations(this PreactorObjectModel preactorObjectModel)
        {
            return preactorObjectModel.GetAllRecords<IOperation>();
        }

        //IResource methods
        public static IEnumerable<IResource> GetAllResources(this PreactorObjectModel preactorObjectModel)
        {
            return preactorObjectModel.GetAllRecords<IResource>();
        }

        public static IResource GetResourceByName(this PreactorObjectModel preactorObjectModel, string name)
        {
            // Throws ArgumentException when no resource has this name, since GetRecordByName
            // treats no match as an error.
            return preactorObjectModel.GetRecordByName<IResource>(name);
        }


        //ResourceGroup methods
        public static IResourceGroup<IResource> GetResourceGroupByName(this PreactorObjectModel preactorObjectModel, string name)
        {
            // Uses the same closed generic type as the default registration, so a custom group
            // class must be registered under IResourceGroup<IResource>.
            return preactorObjectModel.GetRecordByName<IResourceGroup<IResource>>(name);
        }

        //Secondary Constraint methods
        public static IEnumerable<ISecondaryConstraint> GetAllSecondaryConstraints(this PreactorObjectModel preactorObjectModel)
        {
            // Builds the whole list eagerly, one cached object per row of the format.
            return preactorObjectModel.GetAllRecords<ISecondaryConstraint>();
        }

        public static ISecondaryConstraint GetSecondaryConstraintByName(this PreactorObjectModel preactorObjectModel, string name)
        {
            return preactorObjectModel.GetRecordByName<ISecondaryConstraint>(name);
        }

    }
}
