using System;
using System.IO;
using Preactor;
using Preactor.Interop.PreactorObject;
using Preactor.ObjectModel;
using Preactor.ObjectModel.BaseTypes;
using Preactor.ObjectModel.Interfaces;

namespace Tests
{
    /// <summary>
    /// Each test gets a fresh stand-in database with the object model loaded on it, as the host
    /// hands it in.
    /// </summary>
    public abstract class SchedulerTest
    {
        protected static readonly string ConfigurationFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PreactorDatabase.txt");
        protected static readonly DateTime Monday = new DateTime(2026, 12, 14, 8, 0, 0);

        protected SchedulerTest(PreactorObjectModel model = null)
        {
            Model = model ?? new PreactorObjectModel();
            Model.LoadPreactorObject(Database);
        }

        protected PreactorObj Database { get; } = new PreactorObj(ConfigurationFile);
        protected PreactorObjectModel Model { get; }
        protected PlanningBoard Board => Database.PlanningBoard;

        protected IResource AddResource(string name)
        {
            IResource resource = Model.CreateRecord<IResource>();
            resource.Name = name;
            return resource;
        }

        /// <summary>
        /// The group's row and grid are in the scheduler before the model reads them.
        /// </summary>
        protected IResourceGroup<IResource> AddGroup(string name, params string[] resourceNames)
        {
            int record = Database.CreateRecord("Resource Group");
            Database.WriteField(Database.GetFormatNumber("Resource Group"), "Name", record, name);
            for (int row = 1; row <= resourceNames.Length; row++)
                SetCell(record, 1, row, resourceNames[row - 1]);
            return Model.GetRecord<IResourceGroup<IResource>>(record);
        }

        protected void SetCell(int groupRecord, int x, int y, string resourceName) =>
            Database.SetMatrixCell(Model.GetFormatFieldPair<IResourceGroup<IResource>>(group => group.Resources), groupRecord, x, y, resourceName);

        /// <summary>
        /// Quantity 1, so its length once evaluated is the process time.
        /// </summary>
        protected Operation AddOperation(int operationNumber = 10, double hours = 1)
        {
            var operation = (Operation)Model.CreateRecord<IOperation>();
            operation.OperationNumber = operationNumber;
            operation.ProcessTime = TimeSpan.FromHours(hours);
            return operation;
        }
    }
}
