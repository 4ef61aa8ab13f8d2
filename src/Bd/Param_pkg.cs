using System.Data.Common;

namespace Dalrazo.Bd
{
    /// <summary>
    /// Lecturas de la tabla PARAM (NOMBRE, VALOR) de PARAM.sql.
    /// </summary>
    public static class Param_pkg
    {
        /// <summary>
        /// Devuelve el valor del parámetro de nombre p_nombre, leído en la transacción dada.
        /// </summary>
        public static string DAME_PARAM(DbTransaction p_transaccion, string p_nombre)
        {
            using DbCommand v_comando = p_transaccion.Connection!.CreateCommand();
            v_comando.Transaction = p_transaccion;
            v_comando.CommandText = "SELECT VALOR FROM PARAM WHERE NOMBRE = @nombre";
            DbParameter v_nombre = v_comando.CreateParameter();
            v_nombre.ParameterName = "@nombre";
            v_nombre.Value = p_nombre;
            v_comando.Parameters.Add(v_nombre);
            return (string)v_comando.ExecuteScalar()!;
        }
    }
}
