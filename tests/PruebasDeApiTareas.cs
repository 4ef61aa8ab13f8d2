/*
 * Tests the IApiTareas client and how ServicioDeRutaDeApiTareas finds the store's address. One
 * test runs a full create, read, update, list and delete cycle against the in-memory store that
 * Entorno starts. The other two check the address lookup. A configured URL is returned without
 * touching the database. An empty URL makes the address come from the DALRAZO_API_URL_TAREAS row
 * of a PARAM table in a SQLite file.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Xunit;
using Dalrazo.Redes.Excepciones;
using Dalrazo.Tareas.Modelos;
using Dalrazo.Tareas.Servicios;

namespace Dalrazo.Pruebas
{
    public class PruebasDeApiTareas
    {
        [Fact]
        public void ElClienteCreaLeeListaModificaYEliminaTareas()
        {
            using IHost v_host = Entorno.CreaHost<ServicioDeTareasEnParalelo>(Entorno.Url);
            using IServiceScope v_ambito = v_host.Services.CreateScope();
            IApiTareas v_api = v_ambito.ServiceProvider.GetRequiredService<IApiTareas>();

            // The store assigns Cod and the creation date, so the returned task has both even
            // though TareaBase supplies neither.
            Tarea<string, int> v_creada = v_api.CreaTarea(new TareaBase<string, int>("cliente", "datos", EstadoDeTarea.Pendiente));
            Assert.True(v_creada.Cod > 0);
            Assert.NotEqual(default, v_creada.FechaCreacion);
            // Reading back with the same type parameters recovers description, data and state; the
            // untyped overload below still reads the description.
            Tarea<string, int> v_tipada = v_api.DameTarea<string, int>(v_creada.Cod);
            Assert.Equal(("cliente", "datos", EstadoDeTarea.Pendiente), (v_tipada.Descripcion, v_tipada.Datos, v_tipada.Estado));
            Assert.Equal("cliente", v_api.DameTarea(v_creada.Cod).Descripcion);

            v_tipada.Estado = EstadoDeTarea.Finalizada;
            v_tipada.Resultado = 42;
            // The store's PUT replaces the body but keeps the original creation date, which the
            // next read checks along with the new state and result 42.
            v_api.ModificaTarea(v_creada.Cod, v_tipada);
            Tarea<string, int> v_modificada = v_api.DameTarea<string, int>(v_creada.Cod);
            Assert.Equal((EstadoDeTarea.Finalizada, 42, v_creada.FechaCreacion), (v_modificada.Estado, v_modificada.Resultado, v_modificada.FechaCreacion));
            Assert.Contains(v_api.DameTareas(), t => t.Cod == v_creada.Cod);

            v_api.EliminaTarea(v_creada.Cod);
            Assert.DoesNotContain(v_api.DameTareas(), t => t.Cod == v_creada.Cod);
            // After deletion the store answers 404, and the blocking client surfaces that as
            // ExcepcionApi carrying NotFound.
            ExcepcionApi v_ex = Assert.Throws<ExcepcionApi>(() => v_api.DameTarea<string, int>(v_creada.Cod));
            Assert.Equal(HttpStatusCode.NotFound, v_ex.StatusCode);
        }

        [Fact]
        public void LaUrlConfiguradaGanaSinLeerLaBaseDeDatos()
        {
            // Esta base de datos no tiene la tabla PARAM: leerla fallaría.
            using IHost v_host = Entorno.CreaHost<ServicioDeTareasEnParalelo>("http://127.0.0.1:1");
            using IServiceScope v_ambito = v_host.Services.CreateScope();
            // Port 1 is never contacted; only the returned address is checked.
            Assert.Equal("http://127.0.0.1:1", v_ambito.ServiceProvider.GetRequiredService<ServicioDeRutaDeApiTareas>().DameUrl());
        }

        [Fact]
        public async Task SinUrlLaDireccionSaleDelParametroDeLaBaseDeDatos()
        {
            // A temporary file database with pooling off, so closing this connection really
            // releases the file before the host opens its own.
            string v_cadenaDeConexion = $"Data Source={Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db")};Pooling=False";
            using (SqliteConnection v_conexion = new(v_cadenaDeConexion))
            {
                v_conexion.Open();
                using SqliteCommand v_comando = v_conexion.CreateCommand();
                // PARAM.sql creates the table, and the appended INSERT adds the address row under
                // DALRAZO_API_URL_TAREAS.
                v_comando.CommandText = File.ReadAllText("PARAM.sql") + "INSERT INTO PARAM (NOMBRE, VALOR) VALUES (@nombre, @valor);";
                v_comando.Parameters.AddWithValue("@nombre", "DALRAZO_API_URL_TAREAS");
                v_comando.Parameters.AddWithValue("@valor", Entorno.Url);
                v_comando.ExecuteNonQuery();
            }

            using IHost v_host = Entorno.CreaHost<ServicioDeTareasEnParalelo>("", v_cadenaDeConexion);
            using IServiceScope v_ambito = v_host.Services.CreateScope();
            // With an empty configured URL, the address must come from that row and so equals the
            // live store's URL.
            Assert.Equal(Entorno.Url, v_ambito.ServiceProvider.GetRequiredService<ServicioDeRutaDeApiTareas>().DameUrl());
            long v_cod = v_ambito.ServiceProvider.GetRequiredService<IApiTareas>()
                .CreaTarea(new TareaBase<string, int>("por parámetro", "", EstadoDeTarea.Pendiente)).Cod;
            // Finding the created task in the store shows the address read from the database is
            // the one actually used.
            Assert.NotNull(await Entorno.DameDelAlmacen<int>(v_cod));
        }
    }
}
