/*
 * Exceptions a task throws to signal that it stopped early. The runner keeps the generic form's
 * partial result only when T matches the task's result type R; otherwise it stores default.
 */
using System;

namespace Dalrazo.Tareas.Excepciones
{
    public class TareaInterrumpidaException<T> : TareaInterrumpidaException
    {
        public T? ResultadoParcial { get; init; }
        
        public TareaInterrumpidaException(string p_mensaje, T? p_resultadoParcial) : base(p_mensaje)
        {
            ResultadoParcial = p_resultadoParcial;
        }
    }
    
    public class TareaInterrumpidaException : Exception
    {
        public TareaInterrumpidaException() {}
        public TareaInterrumpidaException(string p_mensaje) : base(p_mensaje) {}
    }
}
