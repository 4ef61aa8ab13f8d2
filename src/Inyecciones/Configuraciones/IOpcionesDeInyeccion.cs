namespace Dalrazo.Inyecciones.Configuraciones
{
    /// <summary>
    /// Opciones de inyección que un ProveedorDeOpcionesDeInyeccion guarda por su tipo.
    /// </summary>
    public interface IOpcionesDeInyeccion
    {
    }
}
