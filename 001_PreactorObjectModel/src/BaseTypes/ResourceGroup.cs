/*
 * Represents a resource group record whose name is read through the base record's field mapping
 * and whose resources come from a matrix field. The constructor and Refresh read the resource grid
 * into a list and flatten it into names, and each name is resolved to a resource through the
 * object model.
 */
using System.Collections.Generic;
using System.Linq;
using Preactor.ObjectModel.Attributes;
using Preactor.ObjectModel.Entities;
using Preactor.ObjectModel.Interfaces;
using Preactor.ObjectModel.Utilities;

namespace Preactor.ObjectModel.BaseTypes
{
    [PreactorFormat("Resource Group")]
    public class ResourceGroup : PreactorRecord, IResourceGroup<IResource>
    {
        public ResourceGroup(PrimaryKey id, PreactorObjectModel preactorObjectModel)
            : base(id, preactorObjectModel)
        {
            // The resource grid is read when the record is built, and again on Refresh.
            GetResources();
        }

        #region IResourceGroup<IResource> Members

        [PreactorField("Name", FieldDeclarationType.FieldName)]
        public string Name
        {
            get { return (string) GetValue("Name"); }
            set { SetValue("Name", value); }
        }

        public IEnumerable<string> ResourceNames { get; set; }

        [PreactorField("Resources", FieldDeclarationType.FieldName)]
        public IEnumerable<IResource> Resources { get; set; }

        #endregion

        /// <summary>
        /// Reads the resource grid again.
        /// </summary>
        public override void Refresh()
        {
            GetResources();
        }

        private void GetResources()
        {
            var unformattedResourceList =
            ReadMatrixFieldString<string>(
                PreactorObjectModel.GetFormatFieldPair<IResourceGroup<IResource>>(x => x.Resources));
            // Rows are joined in order, so a grid [[A, B], [C, D]] gives A, B, C, D.
            ResourceNames = unformattedResourceList.SelectMany(item => item);
            // Select is deferred, so GetResourceByName runs again each time Resources is
            // enumerated, while the names stay fixed until the next Refresh.
            Resources = ResourceNames.Select(name => PreactorObjectModel.GetResourceByName(name));
        }
    }
}
