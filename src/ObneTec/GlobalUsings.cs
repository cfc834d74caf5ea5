// The files name the enumeration and exception namespaces of the API by their short names.
global using MTEnum = ObneTec.MTEnum;
global using VNAException = ObneTec.VNAException;
