/*
 * Extension methods that register task services in an IServiceCollection. The task options are
 * read from a ProveedorDeOpcionesDeInyeccion, created and stored there on first use, and then
 * asked to register the task service chosen for them.
 */
using Microsoft.Extensions.DependencyInjection;
using Dalrazo.Tareas.Configuraciones;

namespace Dalrazo.Inyecciones.Configuraciones
{
    public static class ConfiguracionDeTareas
    {
        public static void ConfiguraServicioDeTareas(this IServiceCollection p_servicios, OpcionesDeInyeccionDeTareas p_opciones)
        {
            p_opciones.Configura(p_servicios);
        }

        public static void ConfiguraServicioDeTareas(this IServiceCollection p_servicios, ProveedorDeOpcionesDeInyeccion p_opciones)
        {
            p_servicios.ConfiguraServicioDeTareas(p_opciones.Tareas());
        }

        public static OpcionesDeInyeccionDeTareas Tareas(this ProveedorDeOpcionesDeInyeccion p_proveedor)
        {
            // A new options object is stored in the provider, so later calls on the same provider
            // return this instance and see every earlier Usa or Quita call on it.
            OpcionesDeInyeccionDeTareas? v_opciones = p_proveedor.Dame<OpcionesDeInyeccionDeTareas>();
            if (v_opciones == null)
            {
                v_opciones = new OpcionesDeInyeccionDeTareas();
                p_proveedor.Asigna(v_opciones);
            }
            return v_opciones;
        }
    }
}
