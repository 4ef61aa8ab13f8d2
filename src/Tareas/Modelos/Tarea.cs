/*
 * Task models layered by generics. Tarea<D, R> adds the identifier Cod and the creation date to
 * TareaBase, Tarea<R> fixes the input data to object, and Tarea also fixes the result to object.
 * Each level has a parameterless constructor for JSON deserialization and a full constructor that
 * passes its arguments down.
 */
using System;
using System.Text.Json.Serialization;
using JetBrains.Annotations;

namespace Dalrazo.Tareas.Modelos
{
    public class Tarea : Tarea<object>
    {
        /// <summary>
        /// The attribute tells JetBrains analysis that this constructor is used even though nothing
        /// calls it directly.
        /// </summary>
        [UsedImplicitly]
        public Tarea() {}
        
        public Tarea(long p_Cod, DateTime p_fechaCreacion, string p_descripcion, object p_datos, EstadoDeTarea p_estado, DateTime? p_fechaInicio, DateTime? p_fechaFin, object? p_resultado, ErrorDeTarea? p_error) : base(p_Cod, p_fechaCreacion, p_descripcion, p_datos, p_estado, p_fechaInicio, p_fechaFin, p_resultado, p_error) {}
    }
    
    public class Tarea<R> : Tarea<object, R>
    {
        [UsedImplicitly]
        public Tarea() {}
        
        public Tarea(long p_Cod, DateTime p_fechaCreacion, string p_descripcion, object p_datos, EstadoDeTarea p_estado, DateTime? p_fechaInicio, DateTime? p_fechaFin, R? p_resultado, ErrorDeTarea? p_error) : base(p_Cod, p_fechaCreacion, p_descripcion, p_datos, p_estado, p_fechaInicio, p_fechaFin, p_resultado, p_error) {}
    }
    
    public class Tarea<D, R> : TareaBase<D, R>
    {
        [UsedImplicitly]
        public Tarea() {}
        
        /// <summary>
        /// TareaBase, which EjecutaTarea sends when creating a task, has no Cod or creation date,
        /// so only this level sets them.
        /// </summary>
        public Tarea(long p_Cod, DateTime p_fechaCreacion, string p_descripcion, D p_datos, EstadoDeTarea p_estado, DateTime? p_fechaInicio, DateTime? p_fechaFin, R? p_resultado, ErrorDeTarea? p_error) : base(p_descripcion, p_datos, p_estado, p_fechaInicio, p_fechaFin, p_resultado, p_error)
        {
            Cod = p_Cod;
            FechaCreacion = p_fechaCreacion;
        }
        
        /// <summary>
        /// These snake_case names match the JSON keys used by TareaBase's properties.
        /// </summary>
        [JsonPropertyName("cod")]
        public long Cod { get; set; }

        [JsonPropertyName("fecha_creacion")]
        public DateTime FechaCreacion { get; set; }
    }
}
