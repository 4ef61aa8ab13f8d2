/*
 * Exceptions a task throws to report failure with an error code and message. The generic form also
 * carries a partial result of type T, which the task runner copies into the task when T matches
 * its result type.
 */
using System;

namespace Dalrazo.Tareas.Excepciones
{
    public class TareaFallidaException<T> : TareaFallidaException
    {
        public T? ResultadoParcial { get; init; }
        
        public TareaFallidaException(string p_codigoDeError, string p_mensaje, T? p_resultadoParcial) : base(p_codigoDeError, p_mensaje)
        {
            ResultadoParcial = p_resultadoParcial;
        }
    }
    
    public class TareaFallidaException : Exception
    {
        public string CodigoDeError { get; init; } = null!;
        /// <summary>
        /// The task runner records this code for any exception that is not a TareaFallidaException.
        /// </summary>
        public const string ErrorInesperado = "00";

        public TareaFallidaException(string p_codigoDeError, string p_mensaje) : base(p_mensaje)
        {
            CodigoDeError = p_codigoDeError;
        }
    }
}
