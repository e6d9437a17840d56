/*
 * Maps record interfaces onto concrete record classes and Preactor formats, and hands out one
 * cached object per primary key. Register reflects a class's PreactorField-attributed properties
 * into record definitions and gives the class an empty cache; the constructor does this for five
 * default pairs. LoadPreactorObject then resolves every definition to a format number and a
 * format/field pair, once only, so custom types must be registered before that call. Lookups by
 * record number read the Id field to get the key, and the key-based GetRecord returns the cached
 * object or constructs one. Definitions and caches are keyed by the implementing class, not by the
 * interface.
 */
using Preactor.Interop.PreactorObject;
using Preactor.ObjectModel;
using Preactor.ObjectModel.Attributes;
using Preactor.ObjectModel.Entities;
using Preactor.ObjectModel.Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;

namespace Preactor.ObjectModel
{
    public class PreactorObjectModel
    {
        /// <summary>
        /// Null until LoadPreactorObject runs; every record read, search, creation and deletion
        /// goes through it.
        /// </summary>
        private IPreactor preactor;
        /// <summary>
        /// For each implementing class, the names of its properties that carry a PreactorField
        /// attribute, in reflection order.
        /// </summary>
        private Dictionary<Type, List<string>> typePreactorFields;
        /// <summary>
        /// For each implementing class, property name to resolved format/field pair; empty until
        /// the first load.
        /// </summary>
        private Dictionary<Type, Dictionary<string, FormatFieldPair>> formatFieldPairDefinitions;
        /// <summary>
        /// For each implementing class, primary key to the single object handed out for that key,
        /// so repeated lookups return the same instance.
        /// </summary>
        private Dictionary<Type, Dictionary<PrimaryKey, IPreactorRecord>> cache;
        /// <summary>
        /// Format name per implementing class, read from its PreactorFormat attribute at load time.
        /// </summary>
        private Dictionary<Type, string> formatNames;
        /// <summary>
        /// Format number per implementing class, obtained from Preactor for the attribute's format
        /// name at load time.
        /// </summary>
        private Dictionary<Type, int> formatNumbers;
        /// <summary>
        /// For each implementing class, property name to the Preactor field text and whether that
        /// text is a field name or a classification.
        /// </summary>
        private Dictionary<Type, Dictionary<string, RecordDefinition>> formatRecordDefinitions;
        /// <summary>
        /// Set only after a load resolves every field without error, so that resolution runs once.
        /// </summary>
        private bool isFormatFieldPairDefinitionsInitialised;
        /// <summary>
        /// Interface type to the class that implements it; a later Register for the same interface
        /// overwrites the entry.
        /// </summary>
        private Dictionary<Type, Type> typeRegister;

        public PreactorObjectModel()
        {
            this.TypeRegister = new Dictionary<Type, Type>();
            this.FormatRecordDefinitions = new Dictionary<Type, Dictionary<string, RecordDefinition>>();
            this.FormatFieldPairDefinitions = new Dictionary<Type, Dictionary<string, FormatFieldPair>>();
            this.FormatNumbers = new Dictionary<Type, int>();
            this.FormatNames = new Dictionary<Type, string>();
            this.Cache = new Dictionary<Type, Dictionary<PrimaryKey, IPreactorRecord>>();
            this.IsFormatFieldPairDefinitionsInitialised = false;
            this.TypePreactorFields = new Dictionary<Type, List<string>>();
            // Runs after every dictionary exists, because Register writes into four of them.
            this.RegisterDefaultTypes();
        }

        //properties
        public IPreactor Preactor
        {
            get { return this.preactor; }
            private set { this.preactor = value; }
        }

        public Dictionary<Type, List<string>> TypePreactorFields
        {
            get { return this.typePreactorFields; }
            private set { this.typePreactorFields = value; }
        }

        internal Dictionary<Type, Dictionary<string, FormatFieldPair>> FormatFieldPairDefinitions
        {
            get { return this.formatFieldPairDefinitions; }
            private set { this.formatFieldPairDefinitions = value; }
        }

        private Dictionary<Type, Dictionary<PrimaryKey, IPreactorRecord>> Cache
        {
            get { return this.cache; }
            set { this.cache = value; }
        }

        private Dictionary<Type, string> FormatNames
        {
            get { return this.formatNames; }
            set { this.formatNames = value; }
        }

        private Dictionary<Type, int> FormatNumbers
        {
            get { return this.formatNumbers; }
            set { this.formatNumbers = value; }
        }

        private Dictionary<Type, Dictionary<string, RecordDefinition>> FormatRecordDefinitions
        {
            get { return this.formatRecordDefinitions; }
            set { this.formatRecordDefinitions = value; }
        }

        private bool IsFormatFieldPairDefinitionsInitialised
        {
            get { return this.isFormatFieldPairDefinitionsInitialised; }
            set { this.isFormatFieldPairDefinitionsInitialised = value; }
        }

        private Dictionary<Type, Type> TypeRegister
        {
            get { return this.typeRegister; }
            set { this.typeRegister = value; }
        }

        //methods
        public void ClearCacheForType(Type implementedType)
        {
            // The key is the implementing class, so passing an interface such as IOperation throws
            // here even when it is registered.
            if (this.Cache.ContainsKey(implementedType))
            {
                this.Cache[implementedType].Clear();
            }
            else
            {
                throw new ArgumentException(string.Format("The type: {0}, is not defined in the Cache.", implementedType));
            }
        }

        public void DeleteRecord<T>(T preactorRecord) where T : IPreactorRecord
        {
            // Records keep only their key, so the current record number is looked up from it
            // before Preactor can delete the row.
            int recordNumber = this.Preactor.GetRecordNumber(preactorRecord.FormatName, preactorRecord.Id);
            this.Preactor.DeleteRecord(preactorRecord.FormatName, recordNumber);
            // The cache is picked by the object's runtime class, which must be a registered class
            // or the indexer throws.
            this.Cache[preactorRecord.GetType()].Remove(preactorRecord.Id);
        }

        /// <summary>
        /// Gets all the records available in a Format(Table)
        /// </summary>
        /// <typeparam name="TInterface">The TInterface of the type to be returned</typeparam>
        /// <returns>An IEnumerable of the specified 'TInterface' type</returns>
        public IEnumerable<TInterface> GetAllRecords<TInterface>() where TInterface:class ,IPreactorRecord
        {
            // Preactor record numbers run from 1 to RecordCount; a format with no rows gives an
            // empty list. Each number goes through GetRecord(int), which reads that row's Id and
            // returns the cached object.
            List<TInterface> records = new List<TInterface>();
            int totalRecords = this.Preactor.RecordCount(this.GetFormatNumber<TInterface>());
            for (int counter = 1; counter <= totalRecords; counter++)
                records.Add(this.GetRecord<TInterface>(counter));
            return records;
        }

        public FormatFieldPair GetFormatFieldPair<TInterface>(Expression<Func<TInterface, object>> keySelector)
        {
            string memberName;

            // A property of value type is boxed to object, so the body is a Convert node wrapping
            // the member: x => x.Quantity gives Convert(x.Quantity), while x => x.Name is the
            // member itself.
            if(keySelector.Body is UnaryExpression )
            {
                memberName = ((MemberExpression)((UnaryExpression)keySelector.Body).Operand).Member.Name;
            }
            else 
            {
                memberName = ((MemberExpression)keySelector.Body).Member.Name;
            }

            // The property must carry a PreactorField attribute on the registered class, or the
            // dictionary lookup throws KeyNotFoundException.
            return this.GetFormatFieldPair(memberName, this.ResolveType<TInterface>());
        }

        public FormatFieldPair GetFormatFieldPair(string propertyName, Type implementedType)
        {
            // Throws KeyNotFoundException if the class was never loaded or the property has no
            // mapped field.
            return this.FormatFieldPairDefinitions[implementedType][propertyName];
        }

        public string GetFormatName<TInterface>()
        {
            Type type = this.ResolveType<TInterface>();
            return this.GetFormatNameForType(type);
        }

        public string GetFormatNameForType(Type implementedType)
        {
            // Tests FormatNumbers but reads FormatNames; both are filled together for each class
            // during the load, so the keys agree.
            return this.FormatNumbers.ContainsKey(implementedType)
                    ? this.FormatNames[implementedType]
                    : throw new ArgumentException(string.Format("The Format Number for the type : '{0}' is not defined.",
                                                        implementedType));
        }

        public int GetFormatNumber<TInterface>()
        {
            Type type = this.ResolveType<TInterface>();
            // An unregistered interface resolves to null, and ContainsKey(null) throws
            // ArgumentNullException before this message is built.
            return this.FormatNumbers.ContainsKey(type)
                    ? this.FormatNumbers[type]
                    : throw new ArgumentException(string.Format("The Format Number for the type : '{0}' is not defined.",
                                                        type));
        }

        public TInterface GetRecord<TInterface>(int recordNumber) where TInterface : class, IPreactorRecord
        {
            // The class must map a property named Id; its integer value at the given row becomes
            // the primary key used for the cache.
            FormatFieldPair pkFormatFieldPair = this.GetFormatFieldPair("Id", this.ResolveType<TInterface>());
            int id = this.Preactor.ReadFieldInt(pkFormatFieldPair, recordNumber);
            PrimaryKey primaryKey = new PrimaryKey(id);
            return this.GetRecord<TInterface>(primaryKey);
        }

        public TInterface CreateRecord<TInterface>() where TInterface : class, IPreactorRecord
        {
            // Preactor returns the record number of the new row, which is then turned into an
            // object the same way as any existing row.
            int recordNumber = this.Preactor.CreateRecord(this.GetFormatName<TInterface>());
            return this.GetRecord<TInterface>(recordNumber);
        }
        
        public TInterface GetRecord<TInterface>(PrimaryKey pk) where TInterface : class, IPreactorRecord
        {
            IPreactorRecord record;
            Type implementedType = this.ResolveType<TInterface>();

            // A cache hit returns the object handed out earlier, so changes made through it are
            // visible to every holder of that key.
            if (this.Cache[implementedType].ContainsKey(pk))
            {
                record = this.Cache[implementedType][pk];
            }
            else
            {
                // Every implementing class needs a constructor taking the primary key and this
                // model, in that order, for this call to succeed.
                record = Fasterflect.ConstructorExtensions.CreateInstance(implementedType, pk, this) as IPreactorRecord;
                if (record == null)
                    throw new ArgumentException(string.Format("Was not able to create a new instance for: {0}, with primary key: {1}"
                        , implementedType, pk.Value));
                // Stored under the new object's own Id.
                this.Cache[implementedType].Add(record.Id, record);
            }

            // Register only accepts classes that implement the interface, so this cast gives null
            // only when a class was mapped by other means.
            return record as TInterface;
        }

        public TInterface GetRecordByName<TInterface>(string name) where TInterface : class, IPreactorRecord
        {
            int recordNumber = 0;
            // Needs a Name property mapped on the type; a name that no record has throws.
            FormatFieldPair nameFormatFieldPair = this.GetFormatFieldPair("Name", this.ResolveType<TInterface>());
            // The search starts from record 0 and takes the first row whose Name field equals the
            // given text.
            recordNumber = this.Preactor.FindMatchingRecord(nameFormatFieldPair, recordNumber, name, SearchDirection.First);
            // Record numbers start at 1, so any result below 1 means no row matched.
            if (recordNumber < 1)
                throw new ArgumentException(string.Format("No record named: '{0}' was found in the format: {1}", name, this.GetFormatName<TInterface>()));
            return this.GetRecord<TInterface>(recordNumber);
        }

        public void LoadPreactorObject(PreactorObj preactorObject)
        {
            // A second call replaces the wrapper but keeps the resolved definitions and cached
            // objects from the first, because the build below returns early once it has succeeded.
            this.Preactor = PreactorFactory.CreatePreactorObject(preactorObject);
            this.BuildFormatFieldPairDefinitions();
        }

        /// <summary>
        /// TType must derive from PreactorRecord and implement TInterface; registering the same
        /// class twice throws from the dictionary Add calls.
        /// </summary>
        public void Register<TInterface, TType>() where TType : PreactorRecord, TInterface
        {
            if (!this.TypeRegister.ContainsKey(typeof(TInterface)))
                this.TypeRegister.Add(typeof(TInterface), typeof(TType));
            this.TypeRegister[typeof(TInterface)] = typeof(TType);
            // Only reflection runs here; fields are matched against Preactor later, when an object
            // is loaded.
            this.BuildRecordDefinition(typeof(TType));
            this.Cache.Add(typeof(TType), new Dictionary<PrimaryKey, IPreactorRecord>());
        }

        public Type ResolveType<TInterface>()
        {
            // Returns null for an unregistered interface, so callers then fail on their dictionary
            // lookups.
            return this.TypeRegister.ContainsKey(typeof(TInterface))
                        ? this.TypeRegister[typeof(TInterface)]
                        : null;
        }

        private void BuildFormatFieldPairDefinitions()
        {
            if (this.IsFormatFieldPairDefinitionsInitialised)
                return;
            
            StringBuilder errorMessageBuilder = new StringBuilder();

            //Fetch the format attribute of each implementing type
            foreach (KeyValuePair<Type, Dictionary<string, RecordDefinition>> typeRecordDefinitions in this.FormatRecordDefinitions)
            {
                // Single throws unless the class, including inherited attributes, has exactly one
                // PreactorFormat attribute.
                object[] classCustomAttributes = typeRecordDefinitions.Key.GetCustomAttributes(true);
                string formatName = classCustomAttributes.OfType<PreactorFormatAttribute>().Select(classAttribute => classAttribute.FormatName).Single();
                int formatNumber = this.Preactor.GetFormatNumber(formatName);
                this.FormatNumbers.Add(typeRecordDefinitions.Key, formatNumber);
                this.FormatNames.Add(typeRecordDefinitions.Key, formatName);
                this.FormatFieldPairDefinitions.Add(typeRecordDefinitions.Key, new Dictionary<string, FormatFieldPair>());

                foreach (KeyValuePair<string, RecordDefinition> recordDefinition in typeRecordDefinitions.Value)
                {
                    // A missing field does not stop the loop, so one load reports every unmatched
                    // field across every registered class.
                    FormatFieldPairInformation formatFieldPairInformation = this.GetFormatFieldPairInformation(recordDefinition.Value, formatNumber);

                    if (formatFieldPairInformation.Success)
                        this.FormatFieldPairDefinitions[typeRecordDefinitions.Key].Add(recordDefinition.Key, formatFieldPairInformation.FormatFieldPair);
                    else
                        errorMessageBuilder.AppendLine(formatFieldPairInformation.ErrorMessage);
                }
            }
            // Each missing field adds one line, and they are thrown together; the flag then stays
            // unset.
            if (errorMessageBuilder.Length > 0)
                throw new ArgumentException(errorMessageBuilder.ToString());

            this.IsFormatFieldPairDefinitionsInitialised = true;
        }

        /// <summary>
        /// Creates and stores the definition of all the fields of the type.
        /// </summary>
        /// <param name="type">The type which is to be reflected for its properties definition</param>
        private void BuildRecordDefinition(Type type)
        {
            this.FormatRecordDefinitions.Add(type, new Dictionary<string, RecordDefinition>());
            this.TypePreactorFields.Add(type, new List<string>());

            // Only public properties are considered, and only those carrying a PreactorField
            // attribute are mapped.
            foreach (PropertyInfo property in type.GetProperties())
            {
                object[] propertyAttributes = type.GetProperty(property.Name).GetCustomAttributes(false);

                IEnumerable<PreactorFieldAttribute> preactorAttributes = propertyAttributes.OfType<PreactorFieldAttribute>();

                if (preactorAttributes.Any())
                {
                    this.TypePreactorFields[type].Add(property.Name);
                    
                    // More than one PreactorField attribute on a property makes Single throw.
                    PreactorFieldAttribute attribute = preactorAttributes.Single();

                    string preactorField = attribute.PreactorField;
                    FieldDeclarationType fieldDeclarationType = attribute.FieldDeclarationType;
                    this.FormatRecordDefinitions[type].Add(property.Name, new RecordDefinition(preactorField, fieldDeclarationType));
                }
            }
        }

        /// <summary>
        /// Returns a result object instead of throwing, so that the caller can collect every
        /// failure before reporting.
        /// </summary>
        private FormatFieldPairInformation GetFormatFieldPairInformation(RecordDefinition recordDefinition, int formatNumber)
        {
            string preactorField = recordDefinition.PreactorField;
            FormatFieldPair formatFieldPair = new FormatFieldPair();
            string errorMessage = string.Empty;
            bool success = true;

            if (recordDefinition.FieldDeclarationType == FieldDeclarationType.FieldClassification)
            {
                // A classification can occur in several formats, so the pairs are narrowed to this
                // format and the first match is used.
                var preactorFieldPairs = this.Preactor.FindClassificationString(preactorField);

                var preactorFieldPair = preactorFieldPairs.Where(x => x.FormatNumber == formatNumber);

                if (preactorFieldPair.Any())
                    formatFieldPair = preactorFieldPair.First();
                else
                {
                    errorMessage = string.Format("Cannot find a field with a classification of '{0}' in format: {1}", preactorField, this.Preactor.GetFormatName(formatNumber));
                    success = false;
                }
            }
            else
            {

                int fieldNumber = this.Preactor.GetFieldNumber(formatNumber, preactorField);
                // A field number above 0 means the named field exists in the format.
                if (fieldNumber > 0)
                    formatFieldPair = new FormatFieldPair(formatNumber, fieldNumber);
                else
                {
                    errorMessage = string.Format("Cannot find a field with name '{0}' in format: {1}", preactorField, this.Preactor.GetFormatName(formatNumber));
                    success = false;
                }
            }

            // On failure the pair is the default FormatFieldPair and Success is false.
            return new FormatFieldPairInformation(formatFieldPair, success, errorMessage);
        }

        private void RegisterDefaultTypes()
        {
            this.Register<IOperation, BaseTypes.Operation>();
            this.Register<IProduct, BaseTypes.Product>();
            this.Register<IResource, BaseTypes.Resource>();
            // The key is the closed type IResourceGroup<IResource>, so lookups must use exactly
            // that type argument.
            this.Register<IResourceGroup<IResource>, BaseTypes.ResourceGroup>();
            this.Register<ISecondaryConstraint, BaseTypes.SecondaryConstraint>();
        }
    }
}
