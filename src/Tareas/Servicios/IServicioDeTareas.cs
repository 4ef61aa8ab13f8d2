using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Dalrazo.Tareas.Modelos;
using Dalrazo.Tareas.Servicios;
using System;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace Dalrazo.Tareas.Servicios
{
    /// <summary>
    /// Ejecuta tareas en background.
    /// </summary>
    public interface IServicioDeTareas: IHostedService
    {
        /// <summary>
        /// Controls how long a job is kept in storage. The choices are: never kept, kept until it
        /// finishes successfully, kept until it finishes either way, or kept permanently. Only
        /// persisted jobs can survive a restart.
        /// </summary>
        enum Guardado { SinGuardado,GuardadoHastaFinalizarCorrectamente,GuardadoHastaFinalizar,GuardadoPermananente }

        /// <summary>
        /// Ejecuta una tarea que puede realizarse en background.
        /// </summary>
        /// <param name="p_descripcion">La descripción de la tarea. Ej "Carga el fichero de plazo de matriculación".</param>
        /// <param name="p_datos">Los datos necesarios para realizar la función.</param>
        /// <param name="p_delegado">La función que realizará el proceso que puede demorarse. Tipo: Func<p_param,CancellationToken,Task<ResultadoDeTarea<R>>. p_param estará relleno con p_datos al iniciar la función.</param>
        /// <param name="p_guardado">El tipo de guardado de la tarea en la BD.</param>
        /// <returns>Los datos de la tarea.</returns>
        Tarea<D, R> EjecutaTarea<D, R>(string p_descripcion, D p_datos, Delegate p_delegado, Guardado p_guardado);
    }
}
