/*
 * Task fields shared by every task model, without an identifier or creation date: description,
 * input data D, state, start and end times, result R and error. Each field maps to a snake_case
 * JSON property, so the models serialize consistently across the generic layers.
 */
using System;
using System.Text.Json.Serialization;

namespace Dalrazo.Tareas.Modelos
{
    public class TareaBase<D, R>
    {
        public TareaBase(){}
        
        /// <summary>
        /// Only description, data and state are required. EjecutaTarea passes Pendiente with no
        /// times, result or error.
        /// </summary>
        public TareaBase(string p_descripcion, D p_datos, EstadoDeTarea p_estado, DateTime? p_fechaInicio = null, DateTime? p_fechaFin = null, R? p_resultado = default, ErrorDeTarea? p_error = null)
        {
            Descripcion = p_descripcion;
            Datos = p_datos;
            Estado = p_estado;
            FechaInicio = p_fechaInicio;
            FechaFin = p_fechaFin;
            Resultado = p_resultado;
            Error = p_error;
        }
        
        /// <summary>
        /// The null! and default! initializers only silence nullable warnings; the parameterless
        /// constructor leaves these unset until deserialization or assignment.
        /// </summary>
        [JsonPropertyName("descripcion")]
        public string Descripcion { get; set; } = null!;

        [JsonPropertyName("datos")]
        public D Datos { get; set; } = default!;

        [JsonPropertyName("estado")]
        public EstadoDeTarea Estado { get; set; }
        
        [JsonPropertyName("fecha_inicio")]
        public DateTime? FechaInicio { get; set; }

        [JsonPropertyName("fecha_fin")]
        public DateTime? FechaFin { get; set; }

        /// <summary>
        /// Stays default until the task finishes, or until it is interrupted or fails with a
        /// partial result of type R.
        /// </summary>
        [JsonPropertyName("resultado")]
        public R? Resultado { get; set; }

        [JsonPropertyName("error")]
        public ErrorDeTarea? Error { get; set; }
    }
}
