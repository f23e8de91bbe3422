/*
 * Turns native string pointers into managed strings, and copies strings or allocates blocks on the
 * native heap.
 */
namespace Sqlite
{
    using System;

    public interface IMarshal
    {
        string PtrToString(IntPtr p);

        IntPtr AllocHeap(int size);

        int StringToHeap(string value, out IntPtr native);
        
        IntPtr StringToHeap(string value);
    }
}
