-- Parámetros de la aplicación, leídos por nombre con Param_pkg.DAME_PARAM.
CREATE TABLE PARAM (
    NOMBRE VARCHAR(100) NOT NULL PRIMARY KEY,
    VALOR VARCHAR(4000)
);
