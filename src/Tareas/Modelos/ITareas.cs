using Microsoft.Extensions.Options;
using System;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;


namespace Dalrazo.Tareas.Modelos
{
    /// <summary>
    /// Los estados de una tarea que se ejecuta en background.
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumMemberConverter))]
    public enum EstadoDeTarea
    {
        
        /// <summary>
        /// Tarea encolada.
        /// </summary>
        [EnumMember(Value = nameof(Pendiente))]
        Pendiente = 0,
        
        /// <summary>
        /// La tarea será descartada y pasará a Fallida pro inexistencia.
        /// </summary>
        [EnumMember(Value = nameof(Descartada))]
        Descartada = 1,

        /// <summary>
        /// Tarea en ejecución.
        /// </summary>
        [EnumMember(Value = nameof(EnEjecucion))]
        EnEjecucion = 10,

        /// <summary>
        /// Por reinicio del servidor. Al arrancar el servidor se rearrancará la tarea.
        /// </summary>
        [EnumMember(Value = nameof(Interrumpida))]
        Interrumpida = 11,

        /// <summary>
        /// La tarea se realizó o se canceló correctamente.
        /// </summary>
        [EnumMember(Value = nameof(Finalizada))]
        Finalizada = 20,

        /// <summary>
        /// La tarea no se realizó o lanzó una excepción
        /// </summary>
        [EnumMember(Value = nameof(Fallida))]
        Fallida = 21
    }

    /// <summary>
    /// R is covariant (out), so a job with a more derived result type can be treated as one with a
    /// base result type. D is invariant, because job data must keep its exact type.
    /// </summary>
    public interface ITarea<D, out R>
    {
        /// <summary>
        /// Codigo de la tarea
        /// </summary>
        /// <example>25</example>
        public Int64 Cod { get; }

        /// <summary>
        /// Fecha de creación de la tarea.
        /// </summary>
        /// <example>2021-04-19T10:29:57.1812941+02:00</example>
        public DateTime Fecha_creacion { get;}

        /// <summary>
        /// Descripción de la tarea.
        /// </summary>
        public string Descripcion { get;  }

        /// <summary>
        /// Los datos con los que se realizará el método que ejecutará la tarea.
        /// </summary>
        public D Datos { get; }

        /// <summary>
        /// El estado de la tarea.
        /// </summary>
        public EstadoDeTarea Estado { get; }

        /// <summary>
        /// La fecha de inicio de la tarea. Es nulo si no se ha iniciado.
        /// </summary>
        public DateTime? Fecha_inicio { get; }

        /// <summary>
        /// La fecha de realización de la tarea.
        /// </summary>
        public DateTime? Fecha_fin { get; }

        /// <summary>
        /// El resultado de la función que ejecuta la tarea. Puede ser nulo aunque se haya realizado.
        /// </summary>
        public R Resultado { get; }

        /// <summary>
        /// El error de la tarea si su estado != Finalizada
        /// </summary>
        /// <example>{"clase": "TareaCanceladaException", "mensaje": "Tarea ‘Carga plan de matriculación’ cancelada por interrupción del servicio"}</example>
        public ErrorDeTarea Error { get;  }
    }
}
