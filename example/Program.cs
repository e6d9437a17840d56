// Example: does the host's part (opens the stand-in database and loads the object model), then
// puts in a resource group and a two-step product routing, makes an order from the product and
// quick-schedules its operations.
using System;
using System.IO;
using Preactor;
using Preactor.Interop.PreactorObject;
using Preactor.ObjectModel;
using Preactor.ObjectModel.BaseTypes;
using Preactor.ObjectModel.Interfaces;
using Preactor.ObjectModelExtensions;

namespace Example
{
    /// <summary>
    /// Builds a small scheduling scene in memory and prints one line per scheduled operation,
    /// without a running host.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            // The configuration file is looked for beside the executable. Loading the model onto
            // it maps the record interfaces to their formats, and every CreateRecord and GetRecord
            // call below goes through that mapping.
            var database = new PreactorObj(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PreactorDatabase.txt"));
            var model = new PreactorObjectModel();
            model.LoadPreactorObject(database);

            IResourceGroup<IResource> group = model.CreateRecord<IResourceGroup<IResource>>();
            group.Name = "Lathes";
            // Pairs the group's format with the field behind its Resources grid. Each name then
            // goes into column 1, row 1 and then row 2, of the group's database record, which is
            // found from the group's key.
            FormatFieldPair grid = model.GetFormatFieldPair<IResourceGroup<IResource>>(x => x.Resources);
            int row = 1;
            foreach (string name in new[] { "Lathe 1", "Lathe 2" })
            {
                model.CreateRecord<IResource>().Name = name;
                database.SetMatrixCell(grid, database.GetRecordNumber(group.FormatName, group.Id), 1, row++, name);
            }
            // The group object was built before its grid was filled, so it is re-read here to pick
            // up the two lathes.
            new[] { group }.Refresh();

            // Each pass adds one product row for part SHAFT: operation 10 is "Turn" with a 3-hour
            // batch time, and operation 20 is "Finish" with 2 hours.
            foreach (int step in new[] { 10, 20 })
            {
                IProduct product = model.CreateRecord<IProduct>();
                product.SetFieldValue("Part No.", "SHAFT");
                product.OperationNumber = step;
                product.SetFieldValue("Operation Name", step == 10 ? "Turn" : "Finish");
                product.SetFieldValue("Process Time Type", "Time Per Batch");
                product.SetFieldValue("Batch Time", TimeSpan.FromHours(step == 10 ? 3 : 2));
            }

            DateTime start = new DateTime(2026, 12, 14, 8, 0, 0);
            // Each operation is pointed at the Lathes group by name and then quick-scheduled from
            // the previous operation's end, so operation 20 cannot start before operation 10 ends.
            foreach (int record in model.CreateOrderFromProduct("SHAFT", "ORDER-1"))
            {
                var operation = (Operation)model.GetRecord<IOperation>(record);
                operation.SetFieldValue("Resource Group", group.Name);
                operation.QuickSchedule(start);
                start = operation.EndTime;
                Console.WriteLine("{0} op {1} {2}: {3}, {4:yyyy-MM-dd HH:mm} to {5:yyyy-MM-dd HH:mm}",
                    operation.OrderNumber, operation.OperationNumber, operation.GetFieldValue<string>("Operation Name"),
                    operation.ResourceName, operation.StartTime, operation.EndTime);
            }
        }
    }
}
