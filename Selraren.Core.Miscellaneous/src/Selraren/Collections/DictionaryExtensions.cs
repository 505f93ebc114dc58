using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Selraren.Collections {
  public static class DictionaryExtensions {
    public static IDictionary<TKey, TValue> AsReadOnly<TKey, TValue>(this IDictionary<TKey, TValue> dictionary)
    {
      return new ReadOnlyDictionary<TKey, TValue>(dictionary);
    }
  }
}
