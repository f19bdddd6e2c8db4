/*
 * Declares a disposable reader that exposes entries as string dictionaries, returned whole by
 * GetDictionary or handed to a caller's parser by GetValue.
 */
using System;
using System.Collections.Generic;

namespace FenbeZa.DataLayer.ApplicationFacade
{
    public interface IInitDataReader: IDisposable
    {
        void Init();
        bool Read();

        Dictionary<string, string> GetDictionary();

        T GetValue<T>(Func<IDictionary<string, string>, T> parser);        
        string Name { get; }
        int Count { get; }
    }
}
