// The host shares the client's (011) metadata, licence, log, settings and MIME source files; there
// `Settings` is the host settings class of 011's Shuriken/ApplicationSettings.cs.
global using ShurikenClient;
global using Settings = ShurikenClient.HostSettings.Settings;
