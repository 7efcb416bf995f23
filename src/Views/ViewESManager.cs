/*
 * Carries out the machine's input and output through the console view and one reusable input
 * dialog. A read called from another thread re-runs on the UI thread with a synchronous Invoke, so
 * the caller blocks until the user answers. Integer and real reads ask again until the text
 * parses, then echo the value to the console. Byte reads take a whole line once and then return
 * one character per call, with a newline added at the end. Integer and real reads, and Reset,
 * discard any characters not yet read.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using GVM.Instructions;

namespace GVM.Views
{
    public class ViewESManager : ESManager
    {
        public ViewESManager(ESView esView)
        {
            this.esView = esView;

            inputBox = new InputBox();
            charsLeft = "";
        }

        public void Reset()
        {
            charsLeft = "";
        }

        // readint
        public int ReadInt()
        {
            if (esView.InvokeRequired)
            {
                // Invoke waits for the result, unlike the BeginInvoke used by the views, because
                // the value must be returned to the caller.
                return (int)
                    esView.Invoke(
                        new GetInt(delegate { return ReadInt(); })
                    );
            }

            charsLeft = "";

            inputBox.LabelText = "[in] Escriba un número entero:";

            bool comprobar = true;
            int retorno = 0;
            while (comprobar)
            {
                try
                {
                    inputBox.SelectAndShow();
                    // Int16.Parse limits input to -32768 to 32767; a larger value raises
                    // OverflowException and the dialog is shown again.
                    retorno = Int16.Parse(inputBox.BoxText);
                    comprobar = false;
                }
                catch (FormatException)
                {
                    MessageBox.Show("Formato no válido para un entero. Vuelva a intentarlo.");
                }
                catch (OverflowException)
                {
                    MessageBox.Show("Valor demasiado grande para un entero. Vuelva a intentarlo.");
                }
            }

            esView.Write(
                "\r\n>Escriba un entero: " + retorno + "\r\n"
            );
            return retorno;
        }

        // readbyte
        public byte ReadByte()
        {
            if (esView.InvokeRequired)
            {
                return (byte)
                    esView.Invoke(
                        new GetByte(delegate { return ReadByte(); })
                    );
            }

            // For the input "ab", successive calls return 'a', 'b' and then 10 for the added
            // newline, and only then prompt again.
            if (charsLeft.Length == 0)
            {
                inputBox.LabelText = "Escriba una cadena de caracteres (cada inb posterior devolverá uno de ellos):";
                inputBox.SelectAndShow();
                charsLeft = inputBox.BoxText + "\n";
                esView.Write(
                    "\r\n>Escriba una cadena: " + inputBox.BoxText + "\r\n"
                );
            }

            // The char is cast to byte, so only its low 8 bits are kept.
            byte value = (byte)charsLeft[0];
            charsLeft = charsLeft.Substring(1);
            return value;
        }

        // readreal
        public float ReadReal()
        {
            if (esView.InvokeRequired)
            {
                return (float)
                    esView.Invoke(
                        new GetReal(delegate { return ReadReal(); })
                    );
            }

            charsLeft = "";

            inputBox.LabelText = "[inf] Escriba un número real:";

            bool comprobar = true;
            float retorno = 0;
            while (comprobar)
            {
                try
                {
                    inputBox.SelectAndShow();
                    // Dots become commas, and the parse takes the comma as the decimal separator
                    // whatever the current culture is.
                    retorno = Single.Parse(inputBox.BoxText.Replace('.', ','), new CultureInfo("es-ES"));
                    comprobar = false;
                }
                catch (FormatException)
                {
                    MessageBox.Show("Formato no válido para un real. Vuelva a intentarlo.");
                }
                catch (OverflowException)
                {
                    MessageBox.Show("Valor demasiado grande para un real. Vuelva a intentarlo.");
                }
            }

            // The echo goes through ESView.Write, so it is logged and replayed like program
            // output.
            esView.Write(
                "\r\n>Escriba un real: " + retorno + "\r\n"
            );
            return retorno;
        }

        // writeint
        public void WriteInt(int value)
        {
            esView.Write(value.ToString());
        }

        // writebyte
        public void WriteByte(int value)
        {
            // Value 10 is written as CR LF so the text box breaks the line; any other value is
            // shown as the character with that code.
            if (value == 10)
                esView.Write("\r\n");
            else
                esView.Write(((char)value).ToString());
        }

        // writereal
        public void WriteReal(float value)
        {
            esView.Write(value.ToString());
        }

        private ESView esView;
        private InputBox inputBox;

        private String charsLeft;

        /// <summary>
        /// Typed delegates for Invoke, whose object result is then unboxed to each method's return
        /// type.
        /// </summary>
        private delegate int GetInt();
        private delegate byte GetByte();
        private delegate float GetReal();
    }

}
