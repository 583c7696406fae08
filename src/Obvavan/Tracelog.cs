using System;
using System.Diagnostics;    // вывод трасировки
using System.Windows.Forms;  // сообщения об ошибках

namespace Obvavan               // класс ведения и трассировки лога, обработка сообщений об ошибках
{
    class Tracelog
    {
        public Tracelog()
        {
        }

        public void trace_msg(string classname, string methodname, string message)             // вывод текста в консоль отладки 1 параметр - имя вызывающего класса, 2 0 метода, 3 - текст
        {
            // String.Format writes a null argument as an empty string, so a missing name leaves an
            // empty slot rather than throwing.
            System.Diagnostics.Trace.WriteLine(String.Format("{0}::{1} >> {2}", classname, methodname, message));           
        }

        public void trace_msg( string message)                                          // вывод текста в консоль отладки одним сообщением
        { 
            System.Diagnostics.Trace.WriteLine(message);                
        }

        public void trace_err(string filename, int str_num, string methodname, string message) // вывод сообщения об ошибке 1 - имя файла, 2 - номер строки, 3 имя метода, 4 текст сообщения
        {
            string errmessage;
            // Format example: filename "a.cs", str_num 12, method "Load", text "bad" gives "файл
            // a.cs::Строка 12::Load >> bad"; no space follows "файл", so the file name runs into
            // it.
            errmessage=String.Format("файл{0}::Строка {1}::{2} >> {3}", filename, str_num, methodname, message); 
            // The error goes to the trace listeners before the box is shown, so it is logged even
            // if the user never dismisses the box.
            System.Diagnostics.Trace.TraceError(errmessage);
            // MessageBox.Show blocks the calling thread until the user closes the box, so errors
            // should be reported from the UI thread.
            MessageBox.Show(errmessage);                                      // вывод сообщения об ошибке 
        }

        public void trace_err(string classname, string methodname, string message)                  // вывод сообщения об ошибке 1 - имя класса, 2 имя метода, 3 - текст сообщения
        {
            string err;
            err = string.Format("{0}::{1} >> {2}", classname, methodname, message);
            System.Diagnostics.Trace.TraceError(err);
            MessageBox.Show(err);                                      // вывод сообщения об ошибке 
        }

        public void trace_err( string message)                                          // вывод сообщения об ошибке
        {
            System.Diagnostics.Trace.TraceError(message);
            MessageBox.Show(message);                                      // вывод сообщения об ошибке 
        }

        
    }
}
