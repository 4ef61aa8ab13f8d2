using System;
using System.Data.Common;

namespace Dalrazo.Bd.Servicios
{
    /// <summary>
    /// Ejecuta trabajo de base de datos dentro de una transacción.
    /// </summary>
    public interface IUnidadDeTrabajo
    {
        /// <summary>
        /// La transacción en curso mientras Ejecuta corre su función; null fuera de ella.
        /// </summary>
        DbTransaction? Transaccion { get; }

        /// <summary>
        /// Ejecuta la función dentro de una transacción que abre y confirma al terminar.
        /// </summary>
        T Ejecuta<T>(Func<T> p_funcion);
    }
}
