/*
 * Resolves the base URL of the task API: a non-empty Url from the bound options wins; otherwise
 * DAME_PARAM reads the value inside the unit of work's transaction, using the parameter name
 * configured in NombreParametroUrl.
 */
using Macross.Json.Extensions;
using Microsoft.Extensions.Options;
using Dalrazo.Bd.Servicios;
using Dalrazo.Tareas.Configuraciones;

namespace Dalrazo.Tareas.Servicios
{
    public class ServicioDeRutaDeApiTareas
    {
        readonly OpcionesDeApiTareas opciones;
        private readonly IUnidadDeTrabajo unidadDeTrabajo;

        public ServicioDeRutaDeApiTareas(IUnidadDeTrabajo p_unidadDeTrabajo,
            IOptions<OpcionesDeApiTareas> p_opciones)
        {
            opciones = p_opciones.Value;
            unidadDeTrabajo = p_unidadDeTrabajo;
        }

        public string DameUrl()
        {
            if (!string.IsNullOrEmpty(opciones.Url)) return opciones.Url;
            return unidadDeTrabajo.Ejecuta(() =>
                Bd.Param_pkg.DAME_PARAM(unidadDeTrabajo.Transaccion!, opciones.NombreParametroUrl));
        }
    }
}
