namespace Preactor.ObjectModel.Interfaces
{
    /// <summary>
    /// Base contract for every record that PreactorObjectModel can create, cache and delete.
    /// </summary>
    public interface IPreactorRecord
    {
        string FormatName { get; }

        /// <summary>
        /// Cache key; it must stay equal to the key passed to the constructor.
        /// </summary>
        PrimaryKey Id { get; }

        #region Methods
        void Delete();

        /// <summary>
        /// Reads again what the record holds from the scheduler.
        /// </summary>
        void Refresh();

        /// <summary>
        /// Takes a field name as a string rather than a mapped property.
        /// </summary>
        T GetFieldValue<T>(string fieldName);

        void SetFieldValue<T>(string fieldName, T value);

        #endregion Methods
    }
}
