/*
 * Abstract settings for the task API: an optional URL and a parameter name.
 */
namespace Dalrazo.Tareas.Configuraciones
{
    public abstract class OpcionesDeApiTareas
    {
        public string? Url { get; set; }
        public string NombreParametroUrl { get; set; } = "DALRAZO_API_URL_TAREAS";
    }
}
