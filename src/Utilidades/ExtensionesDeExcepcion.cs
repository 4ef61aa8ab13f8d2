using System;
using System.Diagnostics;

namespace Dalrazo.Utilidades
{
    public static class ExtensionesDeExcepcion
    {
        /// <summary>
        /// Traza la excepción completa: tipo, mensaje, pila y excepciones internas.
        /// </summary>
        public static void Trazar(this Exception p_excepcion)
        {
            Trace.WriteLine(p_excepcion.ToString());
        }
    }
}
