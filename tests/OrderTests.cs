/*
 * Exercises the order and lookup extensions on the object model: building an order's operations
 * from product routing rows, reading one field across every record, and finding operations by
 * order or by resource. Each test starts from the fresh database of the SchedulerTest base, adds
 * records through its helpers or the local product helper, and checks the returned records and
 * their field values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Preactor.ObjectModel.BaseTypes;
using Preactor.ObjectModel.Interfaces;
using Preactor.ObjectModel.Utilities;
using Preactor.ObjectModelExtensions;
using Xunit;

namespace Tests
{
    public class OrderTests : SchedulerTest
    {
        /// <summary>
        /// Writes one routing step for a part, timed as a fixed batch of the given hours, which the
        /// order-building call copies into an operation.
        /// </summary>
        private IProduct AddProduct(string partNumber, int operationNumber, string operationName, double hours)
        {
            IProduct product = Model.CreateRecord<IProduct>();
            product.SetFieldValue("Part No.", partNumber);
            product.OperationNumber = operationNumber;
            product.SetFieldValue("Operation Name", operationName);
            product.SetFieldValue("Process Time Type", "Time Per Batch");
            product.SetFieldValue("Batch Time", TimeSpan.FromHours(hours));
            return product;
        }

        [Fact]
        public void CreateOrderFromProductMakesOneOperationPerRoutingStepInOrder()
        {
            // Steps are added out of order with another part between them, so the order must take
            // only SHAFT's rows and sort them by operation number.
            AddProduct("SHAFT", 20, "Finish", 2);
            AddProduct("GEAR", 10, "Cut", 1);
            AddProduct("SHAFT", 10, "Turn", 3);

            List<int> records = Model.CreateOrderFromProduct("SHAFT", "ORDER-1");
            List<IOperation> operations = records.Select(record => Model.GetOperation(record)).ToList();

            // Operation records 1 and 2 come back in routing order: Turn at 10 with three hours,
            // then Finish at 20 with two.
            Assert.Equal(new[] { 1, 2 }, records);
            Assert.Equal(new[] { 10, 20 }, operations.Select(operation => operation.OperationNumber));
            Assert.Equal(new[] { "Turn", "Finish" }, operations.Select(operation => operation.GetFieldValue<string>("Operation Name")));
            Assert.Equal(new[] { 3.0, 2.0 }, operations.Select(operation => operation.GetFieldValue<TimeSpan>("Batch Time").TotalHours));
            Assert.All(operations, operation =>
            {
                Assert.Equal("ORDER-1", operation.OrderNumber);
                Assert.Equal("ORDER-1", operation.GetFieldValue<string>("Belongs to Order No."));
                Assert.Equal("SHAFT", operation.PartNumber);
                Assert.Equal("Time Per Batch", operation.GetFieldValue<string>("Process Time Type"));
                Assert.True(operation.IsMaterialComplete);
            });
        }

        [Fact]
        public void CreateOrderFromProductBelongsParentPartsToParentAndRejectsUnknownParts()
        {
            // With a parent part set, the operation still carries ORDER-2 as its order number but
            // belongs to the order named PARENT.
            AddProduct("FRAME", 10, "Weld", 1).ParentPart = "PARENT";

            IOperation operation = Model.GetOperation(Model.CreateOrderFromProduct("FRAME", "ORDER-2").Single());

            Assert.Equal("ORDER-2", operation.OrderNumber);
            Assert.Equal("PARENT", operation.GetFieldValue<string>("Belongs to Order No."));
            // No product row has part BOLT, so building that order throws.
            Assert.Throws<ArgumentException>(() => Model.CreateOrderFromProduct("BOLT", "ORDER-3"));
        }

        [Fact]
        public void GetAllStringValuesReadsTheFieldOfEveryRecordInOrder()
        {
            AddResource("Lathe");
            AddResource("Mill");

            // Names come back in record creation order.
            Assert.Equal(new[] { "Lathe", "Mill" }, Model.GetAllStringValues(Model.GetFormatFieldPair<IResource>(x => x.Name)));
        }

        [Fact]
        public void GetOperationsInOrderFindsEveryOperationOfTheOrder()
        {
            Operation first = AddOperation(10);
            Operation other = AddOperation(10);
            Operation second = AddOperation(20);
            first.OrderNumber = "ORDER-1";
            other.OrderNumber = "ORDER-2";
            second.OrderNumber = "ORDER-1";

            // Only ORDER-1's operations are returned, in creation order; an unknown order gives an
            // empty result.
            Assert.Equal(new[] { first, second }, Model.GetOperationsInOrder<Operation>("ORDER-1"));
            Assert.Empty(Model.GetOperationsInOrder<Operation>("ORDER-3"));
        }

        [Fact]
        public void GetOperationsOnResourceOrdersThemBySetupStart()
        {
            AddResource("Lathe");
            AddResource("Mill");
            Operation late = AddOperation();
            Operation early = AddOperation();
            // Scheduled in reverse, so the result is sorted by setup start rather than creation
            // order, and the operation on Mill is left out.
            late.Schedule("Lathe", Monday.AddHours(5));
            early.Schedule("Lathe", Monday);
            AddOperation().Schedule("Mill", Monday);

            Assert.Equal(new[] { early, late }, Model.GetOperationsOnResource<Operation>("Lathe"));
        }
    }
}
