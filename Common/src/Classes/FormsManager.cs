/*
 * Caches one form instance per form type. GetForm creates the form with its parameterless
 * constructor, under a wait cursor, on the first request for that type and returns the same
 * instance on later requests. TryGetForm only reads the cache and yields null for a type never
 * requested through GetForm. Forms exposes the cached instances.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Common.Classes
{
    public class FormsManager
    {
        readonly Dictionary<Type, Form> _formCache;
        readonly AppSession _appSession;
        public FormsManager(AppSession appSession)
        {
            _formCache = new Dictionary<Type, Form>();
            _appSession = appSession;
        }
        public T GetForm<T>() where T : Form, new ()
        {
            using (new WaitCursor())
            {
                Type type = typeof(T);
                if (!_formCache.ContainsKey(type))
                {
                    T form = new T();
                    _formCache.Add(type, form);
                }
                return (T)_formCache[type];
            }
        }

        public T TryGetForm<T>() where T : Form
        {
            Type type = typeof(T);
            Form form;
            if (_formCache.TryGetValue(type, out form))
            {
                return (T)form;
            }
            else
            {
                return default(T);
            }
        }

        public System.Collections.Generic.ICollection<Form> Forms
        {
            get
            {
                // This is the dictionary's live value collection, so forms cached later appear in
                // it without reading the property again.
                return _formCache.Values;
            }
        }
    }
}
