/*
 * Error stored on a failed task; the runner puts the stack trace in Detalle.
 */
namespace Dalrazo.Tareas.Modelos
{
    public class ErrorDeTarea
    {
        public string Mensaje { get; set; } = null!;
        public string Codigo { get; set; } = null!;
        public string? Detalle { get; set; }
    }
}
