/*
 * xUnit tests of the object model, run over the in-memory scheduler database that the
 * SchedulerTest base supplies. Each test creates records through the base's helpers or straight in
 * the database, then checks the model's view of them. The tests cover how record interfaces map to
 * formats, and that a load names every missing field. They also cover one cached object per key
 * and what delete and cache clearing do to that cache. The rest check typed, named and field-name
 * access, and how a resource group's grid is read and refreshed. RegisteredTypes hands its base a
 * model that already has a replacement resource class registered.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Preactor;
using Preactor.Interop.PreactorObject;
using Preactor.ObjectModel;
using Preactor.ObjectModel.BaseTypes;
using Preactor.ObjectModel.Entities;
using Preactor.ObjectModel.Interfaces;
using Preactor.ObjectModel.Utilities;
using Preactor.ObjectModelExtensions;
using Xunit;

#pragma warning disable 618 // the obsolete Set extensions are a job of their own

namespace Tests
{
    public class ModelTests : SchedulerTest
    {
        [Fact]
        public void LoadingMapsEachDefaultRecordTypeToItsFormat()
        {
            // Checks both the name and the number the model gives for T against the database's own
            // number for that format name.
            void Maps<T>(string formatName)
            {
                Assert.Equal(formatName, Model.GetFormatName<T>());
                Assert.Equal(Database.GetFormatNumber(formatName), Model.GetFormatNumber<T>());
            }

            Maps<IOperation>("Orders");
            Maps<IProduct>("Products");
            Maps<IResource>("Resources");
            Maps<IResourceGroup<IResource>>("Resource Group");
            Maps<ISecondaryConstraint>("Secondary Constraints");
        }

        [Fact]
        public void LoadingOnAConfigurationThatLacksFieldsNamesEveryMissingField()
        {
            // Copies the test configuration to a temporary file without any line mentioning SEQ
            // MANNING or SEQ GRAPH, and without any line that is exactly "Name".
            string file = Path.GetTempFileName();
            File.WriteAllLines(file, File.ReadAllLines(ConfigurationFile)
                .Where(line => !line.Contains("SEQ MANNING") && !line.Contains("SEQ GRAPH") && line != "Name"));

            // All three missing fields appear in the one ArgumentException, so the load gathers
            // every missing field before it throws rather than stopping at the first.
            var error = Assert.Throws<ArgumentException>(() => new PreactorObjectModel().LoadPreactorObject(new PreactorObj(file)));

            Assert.Contains("classification of 'SEQ MANNING' in format: Resources", error.Message);
            Assert.Contains("classification of 'SEQ GRAPH' in format: Secondary Constraints", error.Message);
            Assert.Contains("name 'Name' in format: Resource Group", error.Message);
        }

        /// <summary>
        /// Takes the same two constructor arguments as Resource, so the model can build it in
        /// Resource's place once it is registered.
        /// </summary>
        public class Machine : Resource
        {
            public Machine(PrimaryKey id, PreactorObjectModel preactorObjectModel)
                : base(id, preactorObjectModel)
            {
            }
        }

        /// <summary>
        /// Nested so that it gets its own base model; the Machine registration reaches no test
        /// outside this class.
        /// </summary>
        public class RegisteredTypes : SchedulerTest
        {
            public RegisteredTypes()
                : base(RegisterMachine())
            {
            }

            /// <summary>
            /// The registration is made on a fresh model before that model is handed to the base
            /// constructor.
            /// </summary>
            private static PreactorObjectModel RegisterMachine()
            {
                var model = new PreactorObjectModel();
                model.Register<IResource, Machine>();
                return model;
            }

            [Fact]
            public void RegisteringAnInterfaceAgainReplacesTheTypeTheModelBuilds()
            {
                // After registration, the model resolves IResource to Machine and builds resources
                // as Machine, and finding a resource by name still works.
                Assert.Equal(typeof(Machine), Model.ResolveType<IResource>());
                Assert.IsType<Machine>(AddResource("Lathe"));
                Assert.Equal("Lathe", Model.GetResourceByName("Lathe").Name);
            }
        }

        /// <summary>
        /// The int overload takes a record number, and the PrimaryKey overload takes a key. Both
        /// give the very same object, so the model holds one object per key.
        /// </summary>
        [Fact]
        public void GetRecordGivesOneObjectPerKey()
        {
            IResource lathe = AddResource("Lathe");
            IResource mill = AddResource("Mill");

            Assert.Same(mill, Model.GetRecord<IResource>(2));
            Assert.Same(mill, Model.GetRecord<IResource>(mill.Id));
            Assert.Equal(new[] { lathe, mill }, Model.GetAllRecords<IResource>());
            // Looking up a name no record has throws ArgumentException instead of giving null.
            Assert.Same(mill, Model.GetRecordByName<IResource>("Mill"));
            Assert.Throws<ArgumentException>(() => Model.GetRecordByName<IResource>("Drill"));
        }

        /// <summary>
        /// The shortcuts give the same cached objects as the generic GetRecord, GetAllRecords and
        /// GetRecordByName calls for each default record type.
        /// </summary>
        [Fact]
        public void ShortcutsGetTheDefaultRecordTypes()
        {
            IResource lathe = AddResource("Lathe");
            IResourceGroup<IResource> group = AddGroup("Turning", "Lathe");
            Operation operation = AddOperation();
            ISecondaryConstraint operators = Model.CreateRecord<ISecondaryConstraint>();
            operators.Name = "Operators";

            Assert.Same(operation, Model.GetOperation(1));
            Assert.Same(operation, Model.GetOperation(operation.Id));
            Assert.Equal(new IOperation[] { operation }, Model.GetAllOperations());
            Assert.Equal(new[] { lathe }, Model.GetAllResources());
            Assert.Same(lathe, Model.GetResourceByName("Lathe"));
            Assert.Same(group, Model.GetResourceGroupByName("Turning"));
            Assert.Equal(new[] { operators }, Model.GetAllSecondaryConstraints());
            Assert.Same(operators, Model.GetSecondaryConstraintByName("Operators"));
        }

        /// <summary>
        /// Keys come from the format's own counter, so the second operation gets key 2 and sits at
        /// record number 2.
        /// </summary>
        [Fact]
        public void CreateRecordCarriesTheKeyTheSchedulerAssigned()
        {
            AddOperation();
            IOperation second = Model.CreateRecord<IOperation>();

            Assert.Equal(2, second.Id.Value);
            Assert.Equal(2, Database.GetRecordNumber("Orders", second.Id));
        }

        /// <summary>
        /// The operations get keys 1, 2 and 3 in rows 1 to 3. Deleting the second (through the
        /// record) and then the first (through the model) leaves one row. The third operation moves
        /// to row 1 but keeps key 3 and operation number 30, and GetOperation(1) still gives the
        /// same object, so the cache follows the key. The deleted key no longer gives the old
        /// object.
        /// </summary>
        [Fact]
        public void DeleteRemovesTheRowAndTheCachedRecord()
        {
            Operation first = AddOperation(10);
            Operation second = AddOperation(20);
            Operation third = AddOperation(30);

            second.Delete();
            Model.DeleteRecord(first);

            Assert.Equal(1, Database.RecordCount(Model.GetFormatNumber<IOperation>()));
            Assert.Same(third, Model.GetOperation(1));
            Assert.Equal(3, third.Id.Value);
            Assert.Equal(30, third.OperationNumber);
            Assert.NotSame(second, Model.GetOperation(second.Id));
        }

        /// <summary>
        /// The cache is cleared by concrete class: afterwards the operation is built anew while the
        /// resource stays cached. Passing the interface type throws ArgumentException.
        /// </summary>
        [Fact]
        public void ClearCacheForTypeEmptiesOneTypesCache()
        {
            Operation operation = AddOperation();
            IResource lathe = AddResource("Lathe");

            Model.ClearCacheForType(typeof(Operation));

            Assert.NotSame(operation, Model.GetOperation(1));
            Assert.Same(lathe, Model.GetResourceByName("Lathe"));
            Assert.Throws<ArgumentException>(() => Model.ClearCacheForType(typeof(IOperation)));
        }

        [Fact]
        public void TypedPropertiesReadBackWhatTheyWrite()
        {
            Operation operation = AddOperation();
            operation.OrderNumber = "ORDER-1";
            operation.Priority = 3;
            operation.LotSize = 2.5;
            operation.IsLocked = true;
            operation.ActualDueDate = Monday;
            operation.DeliveryBuffer = TimeSpan.FromHours(36);
            IProduct product = Model.CreateRecord<IProduct>();
            product.MaximumOperationSpan = 1.5;
            product.SlackTime = TimeSpan.FromHours(2);
            IResource lathe = AddResource("Lathe");
            lathe.EfficiencyMultiplier = 0.8;
            ISecondaryConstraint operators = Model.CreateRecord<ISecondaryConstraint>();
            operators.IsConstraint = true;

            Assert.Equal("ORDER-1", operation.OrderNumber);
            Assert.Equal(3, operation.Priority);
            Assert.Equal(2.5, operation.LotSize);
            Assert.True(operation.IsLocked);
            Assert.Equal(Monday, operation.ActualDueDate);
            Assert.Equal(TimeSpan.FromHours(36), operation.DeliveryBuffer);
            // A TimeSpan property is stored as days: 36 hours is written to the field as 36 / 24 =
            // 1.5.
            Assert.Equal(1.5, Database.ReadFieldDouble(Model.GetFormatFieldPair<IOperation>(x => x.DeliveryBuffer), operation.Id));
            Assert.Equal(1.5, product.MaximumOperationSpan);
            Assert.Equal(TimeSpan.FromHours(2), product.SlackTime);
            Assert.Equal(0.8, lathe.EfficiencyMultiplier);
            Assert.True(operators.IsConstraint);
        }

        [Fact]
        public void ValuesByPropertyNameAndThroughTheObsoleteSet()
        {
            Operation operation = AddOperation();

            // SetValue and the obsolete Set take a property name or a property selector.
            operation.SetValue("Priority", 3);
            operation.Set("Customer", "ACME");
            operation.Set(x => x.LotNumber, 2);

            Assert.Equal(3, operation.GetValue("Priority"));
            Assert.Equal("ACME", operation.Customer);
            Assert.Equal(2, operation.LotNumber);
            // "BatchTime" is not accepted by SetValue; the next test reaches the "Batch Time"
            // field by its field name.
            Assert.Throws<ArgumentException>(() => operation.SetValue("BatchTime", 1.0));
        }

        [Fact]
        public void FieldValuesByTableName()
        {
            Operation operation = AddOperation();

            // The 12-hour TimeSpan is stored as 0.5 days, and it reads back either as a TimeSpan
            // or as that double.
            operation.SetFieldValue("Batch Time", TimeSpan.FromHours(12));
            operation.SetFieldValue("Operation Name", "Turn");

            Assert.Equal(TimeSpan.FromHours(12), operation.GetFieldValue<TimeSpan>("Batch Time"));
            Assert.Equal(0.5, operation.GetFieldValue<double>("Batch Time"));
            Assert.Equal("Turn", operation.GetFieldValue<string>("Operation Name"));
            // An unknown field name throws on both read and write. A float value is refused with
            // ArgumentException, and the stored 0.5 is left as it was.
            Assert.Throws<ArgumentException>(() => operation.GetFieldValue<string>("Colour"));
            Assert.Throws<ArgumentException>(() => operation.SetFieldValue("Colour", "Red"));
            Assert.Throws<ArgumentException>(() => operation.SetFieldValue("Batch Time", 0.25f));
            Assert.Equal(0.5, operation.GetFieldValue<double>("Batch Time"));
        }

        [Fact]
        public void FormatFieldPairsBySelectorAndByName()
        {
            int orders = Database.GetFormatNumber("Orders");
            int groups = Database.GetFormatNumber("Resource Group");

            // Selectors map to the field behind the property: OrderNumber to "Order No." and
            // Quantity to "Quantity". The name lookup takes the concrete ResourceGroup class.
            Assert.Equal(new FormatFieldPair(orders, Database.GetFieldNumber(orders, "Order No.")), Model.GetFormatFieldPair<IOperation>(x => x.OrderNumber));
            Assert.Equal(new FormatFieldPair(orders, Database.GetFieldNumber(orders, "Quantity")), Model.GetFormatFieldPair<IOperation>(x => x.Quantity));
            Assert.Equal(new FormatFieldPair(groups, Database.GetFieldNumber(groups, "Name")), Model.GetFormatFieldPair("Name", typeof(ResourceGroup)));
        }

        [Fact]
        public void ResourceGroupReadsItsGridRowByRow()
        {
            IResource lathe = AddResource("Lathe");
            IResource mill = AddResource("Mill");
            // The group is created straight in the database rather than through the model, so the
            // model first builds it at GetRecord below.
            int record = Database.CreateRecord("Resource Group");
            // The cells at (1,1) and (2,1) hold Lathe and those at (1,2) and (2,2) hold Mill. Read
            // row by row this gives Lathe, Lathe, Mill, Mill, and Resources turns each name,
            // repeats included, into the cached resource.
            SetCell(record, 1, 1, "Lathe");
            SetCell(record, 2, 1, "Lathe");
            SetCell(record, 1, 2, "Mill");
            SetCell(record, 2, 2, "Mill");

            IResourceGroup<IResource> group = Model.GetRecord<IResourceGroup<IResource>>(record);

            Assert.Equal(new[] { "Lathe", "Lathe", "Mill", "Mill" }, group.ResourceNames);
            Assert.Equal(new[] { lathe, lathe, mill, mill }, group.Resources);
        }

        [Fact]
        public void ResourceIsFiniteFollowsCapacity()
        {
            IResource lathe = AddResource("Lathe");

            // IsFinite is worked out from the Capacity text: "finite" gives true and "infinite"
            // gives false.
            lathe.Capacity = "finite";
            Assert.True(lathe.IsFinite);
            lathe.Capacity = "infinite";
            Assert.False(lathe.IsFinite);
        }

        [Fact]
        public void RefreshShowsTheGroupsNewResources()
        {
            AddResource("Lathe");
            IResource mill = AddResource("Mill");
            IResourceGroup<IResource> group = AddGroup("Turning", "Lathe");

            // The group's grid cell (1,1) is overwritten with Mill in the database. Refresh
            // returns the same group object, which now reads Mill in place of Lathe.
            SetCell(Database.GetRecordNumber(group.FormatName, group.Id), 1, 1, "Mill");
            IEnumerable<IResourceGroup<IResource>> refreshed = new[] { group }.Refresh();

            Assert.Same(group, refreshed.Single());
            Assert.Equal(new[] { "Mill" }, group.ResourceNames);
            Assert.Equal(new[] { mill }, group.Resources);
            // Refresh on a null sequence throws NullReferenceException rather than
            // ArgumentNullException.
            Assert.Throws<NullReferenceException>(() => ((IEnumerable<IResourceGroup<IResource>>)null).Refresh());
        }
    }
}
