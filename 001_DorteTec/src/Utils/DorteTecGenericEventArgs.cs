/*
 * Event argument that carries one value of any generic type, set in the constructor and read-only
 * afterwards.
 */
using System;
namespace DorteTec.Utils
{
    public class DorteTecGenericEventArgs<T> : EventArgs
    {
        private T value;
        public T Value => value;

        public DorteTecGenericEventArgs(T value)
        {
            this.value = value;
        }
    }
}
