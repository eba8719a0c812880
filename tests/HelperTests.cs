/*
 * Checks internal helpers on their own, without a BncsClient: the text and serialization of
 * ModuleLoadExceptionHandlerException, the interop handles that copy or release text, and the copy
 * of a native string that Put lays out and Read reads back in the byte layout Module1 uses.
 */
using System.Reflection;
using System.Runtime.Serialization;
using Xunit;

namespace BncsClientLibrary.Tests
{
   /// <summary>
   /// The internal helpers of namespaces b, msclr.interop and std.
   /// </summary>
   public unsafe class HelperTests
   {
      [Fact]
      public void ModuleLoadReportKeepsItsLayoutAndItsNestedException()
      {
         System.Exception inner = new System.InvalidOperationException("primary");
         System.Exception nested = new System.ArgumentException("nested");
         b.ModuleLoadExceptionHandlerException both = new b.ModuleLoadExceptionHandlerException("failed", inner, nested);
         b.ModuleLoadExceptionHandlerException neither = new b.ModuleLoadExceptionHandlerException("failed", null, null);
         Assert.Equal("\nb.ModuleLoadExceptionHandlerException: failed\n--- Start of primary exception ---\n" + inner + "\n--- End of primary exception ---\n\n--- Start of nested exception ---\n" + nested + "\n--- End of nested exception ---\n", both.ToString());
         // With null exceptions every Start and End section is still written, only empty.
         Assert.Equal("\nb.ModuleLoadExceptionHandlerException: failed\n--- Start of primary exception ---\n\n--- End of primary exception ---\n\n--- Start of nested exception ---\n\n--- End of nested exception ---\n", neither.ToString());

#pragma warning disable SYSLIB0050, SYSLIB0051
         // These serialization APIs are marked obsolete in current .NET, so their warnings are
         // suppressed; GetObjectData fills info directly with no formatter, so the non-public
         // constructor can hand back the very same nested exception, which Assert.Same checks.
         SerializationInfo info = new SerializationInfo(typeof(b.ModuleLoadExceptionHandlerException), new FormatterConverter());
         both.GetObjectData(info, new StreamingContext());
#pragma warning restore SYSLIB0050, SYSLIB0051
         b.ModuleLoadExceptionHandlerException back = (b.ModuleLoadExceptionHandlerException)System.Activator.CreateInstance(typeof(b.ModuleLoadExceptionHandlerException), BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { info, new StreamingContext() }, null);
         Assert.Same(nested, back.NestedException);
         Assert.Equal("failed", back.Message);
      }

      [Fact]
      public void InteropHandlesCopyAndFreeText()
      {
         char* copy;
         // Non-ASCII text checks that the handle copies UTF-16 chars unchanged; a null string
         // gives a null pointer.
         using (msclr.interop.UnicodeStringHandle handle = new msclr.interop.UnicodeStringHandle(&copy, "Grüße"))
            Assert.Equal("Grüße", new string(copy));
         using (msclr.interop.UnicodeStringHandle handle = new msclr.interop.UnicodeStringHandle(&copy, null))
            Assert.True(copy == null);

         System.IO.MemoryStream stream = new System.IO.MemoryStream();
         msclr.interop.marshal_context context = new msclr.interop.marshal_context();
         // The clean-up list may hold objects that are not IDisposable; Dispose must pass over the
         // string and still dispose the stream, which then reports CanRead false.
         context._clean_up_list.AddLast("not disposable");
         context._clean_up_list.AddLast(stream);
         context.Dispose();
         Assert.False(stream.CanRead);

         // Covers both layouts: 5 chars stay inline with capacity 15, while 33 chars go to a heap
         // block with capacity 33.
         foreach (string text in new[] { "short", "a text of more than fifteen chars" })
         {
            std.NativeVectorBuffer from, to;
            Put(&from, text);
            std.NativeVectorBuffer.InitializeFrom(&to, &from);
            Assert.Equal(text, Read(&to));
            std.NativeVectorBuffer.Release(&to);
            std.NativeVectorBuffer.Release(&from);
            // After Release the buffer reads back as an empty, terminated string.
            Assert.Equal("", Read(&to));
         }
      }

      /// <summary>
      /// Lays a text out as the native string does: inline up to 15 chars, else in a block from
      /// Module1.vn at offset 0; length at 16, capacity at 20.
      /// </summary>
      static void Put(std.NativeVectorBuffer* s, string text)
      {
         // Each char is stored as one byte, so only ASCII text reads back unchanged through Read.
         byte* bytes = text.Length > 15 ? (byte*)Module1.vn((uint)text.Length + 1) : (byte*)s;
         if (text.Length > 15)
            *(byte**)s = bytes;
         for (int i = 0; i < text.Length; i++)
            bytes[i] = (byte)text[i];
         bytes[text.Length] = 0;
         *(int*)((byte*)s + 16) = text.Length;
         *(int*)((byte*)s + 20) = System.Math.Max(text.Length, 15);
      }

      static string Read(std.NativeVectorBuffer* s)
      {
         int length = *(int*)((byte*)s + 16);
         byte* bytes = *(int*)((byte*)s + 20) > 15 ? *(byte**)s : (byte*)s;
         Assert.Equal(0, bytes[length]);
         return System.Text.Encoding.ASCII.GetString(bytes, length);
      }
   }
}
