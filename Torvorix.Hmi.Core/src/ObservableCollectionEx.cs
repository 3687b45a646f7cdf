using System.Collections.Specialized;
using Caliburn.Micro;

namespace Torvorix.Hmi.Core
{
    /// <summary>
    /// A collection whose changes can be watched without knowing its item type.
    /// </summary>
    public interface IObservableCollection : INotifyCollectionChanged
    {
    }

    /// <summary>
    /// A bindable collection (AddRange, changes raised on the UI thread) that controls can watch
    /// as IObservableCollection.
    /// </summary>
    public class ObservableCollectionEx<T> : BindableCollection<T>, IObservableCollection
    {
    }
}
