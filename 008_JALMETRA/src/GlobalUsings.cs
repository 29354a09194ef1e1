// SoftDSS.cs (namespace Sharp.JALMETRA.SoftDSS) reaches the job manager of JALMETRA.SoftDSS and the
// native entry points as Module1.X; CoreDLL.cs calls the same entry points unqualified.
global using JALMETRA.SoftDSS;
global using static JALMETRA.SoftDSS.Module1;
