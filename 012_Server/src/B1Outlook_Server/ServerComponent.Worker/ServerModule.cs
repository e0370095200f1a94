using System.IO;
using Autofac;
using Common.Autofac.Modules;
using ServerComponent.Worker.Control;

namespace ServerComponent.Worker
{
    /// <summary>
    /// What the server component resolves: the log controller (written by NLog to Eventlog/Eventlog.txt
    /// beside the program) and the one attachments timer.
    /// </summary>
    public class ServerModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterModule(new LogModule(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Eventlog", "Eventlog.txt")));
            builder.RegisterType<AttachmentsTimer>().AsSelf().SingleInstance();
        }
    }
}
