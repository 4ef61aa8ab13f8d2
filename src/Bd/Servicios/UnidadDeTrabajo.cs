using System;
using System.Data;
using System.Data.Common;

namespace Dalrazo.Bd.Servicios
{
    /// <summary>
    /// Unidad de trabajo sobre una conexión cualquiera; el proveedor lo elige el host.
    /// </summary>
    public class UnidadDeTrabajo : IUnidadDeTrabajo
    {
        private readonly DbConnection conexion;

        public UnidadDeTrabajo(DbConnection p_conexion)
        {
            conexion = p_conexion;
        }

        /// <inheritdoc/>
        public DbTransaction? Transaccion { get; private set; }

        /// <summary>
        /// Abre la conexión si hace falta; si la función lanza, la transacción se deshace.
        /// </summary>
        public T Ejecuta<T>(Func<T> p_funcion)
        {
            if (conexion.State != ConnectionState.Open) conexion.Open();
            using DbTransaction v_transaccion = conexion.BeginTransaction();
            Transaccion = v_transaccion;
            try
            {
                T v_resultado = p_funcion();
                v_transaccion.Commit();
                return v_resultado;
            }
            finally
            {
                Transaccion = null;
            }
        }
    }
}
