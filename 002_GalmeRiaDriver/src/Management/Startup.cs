/*
 * Configures the web service. ConfigureServices binds the DeviceSettings section, registers
 * hardware handles and device services, and sets up JSON handling and OpenAPI documentation.
 * Configure builds the pipeline, which runs in this order: routing, CORS, an API key check on /api
 * paths, controllers with a /health check, then the documentation endpoints. The hardware
 * factories read DeviceSettings when first resolved, and by then the section is already bound,
 * whatever the registration order.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using GalmeRia.Driver.Service.Ads1115;
using GalmeRia.Driver.Service.Ads1115.Imp;
using GalmeRia.Driver.Service.Mcp4725;
using GalmeRia.Driver.Service.Mcp4725.Imp;
using GalmeRia.Driver.Service.Spi;
using GalmeRia.Driver.Service.Spi.Imp;
using GalmeRia.Driver.Service.Txds;
using GalmeRia.Driver.Service.Txds.Model;
using GalmeRia.Driver.Service.Utilities;
using GalmeRia.Driver.Service.Utilities.Imp;
using GalmeRia.Driver.Settings;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Microsoft.OpenApi.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Swashbuckle.AspNetCore.Swagger;
using Swashbuckle.AspNetCore.SwaggerGen;

namespace GalmeRia.Driver.Management
{
    public class Startup
    {
        public Startup(IConfiguration configuration)
        {
            Configuration = configuration;
        }

        public IConfiguration Configuration { get; }


        public void ConfigureServices(IServiceCollection services)
        {
            services.AddCors();
            services.AddControllers().AddNewtonsoftJson(p =>
            {
                // Enums travel as names, e.g. Shape.Sinus as "Sinus", in JSON responses and
                // bodies.
                p.SerializerSettings.Converters.Add(new StringEnumConverter());
            });
            services.AddMemoryCache();
            services.AddHealthChecks();
            AddSettings(services, Configuration);
            AddServices(services);
            services.AddSwaggerGen(options =>
            {
                // The document name v2 must match the path /swagger/v2/swagger.json used by
                // SwaggerEndpoint in Configure.
                options.SwaggerDoc("v2", new OpenApiInfo
                {
                    Title = "GalmeRia.Driver.WebApi",
                    Version = "v2",
                    Description = "GalmeRia Transkraniyal Beyin Yönetim Servisi",
                    TermsOfService = new System.Uri("https://company.example/"),
                    Contact = new OpenApiContact
                    {
                        Name = "Example Developer",
                        Email = "developer@company.example",
                        Url = new System.Uri("https://profile.example/developer")
                    },
                    License = new OpenApiLicense
                    {
                        Name = "Example Lisans",
                        Url = new System.Uri("https://company.example/license")
                    }
                });

                // Declares the ApiKey header scheme and requires it for every operation, so the
                // documentation UI can send the key that the middleware in Configure checks.
                options.AddSecurityDefinition("ApiKey", new OpenApiSecurityScheme { Type = SecuritySchemeType.ApiKey, In = ParameterLocation.Header, Name = "ApiKey" });
                options.AddSecurityRequirement(new OpenApiSecurityRequirement
                {
                    { new OpenApiSecurityScheme { Reference = new OpenApiReference { Type = ReferenceType.SecurityScheme, Id = "ApiKey" } }, new string[0] }
                });

                // XML comments are read from a file named after the assembly in the base
                // directory, so the build must emit that documentation file.
                string xmlFileName = Assembly.GetExecutingAssembly().GetName().Name + ".xml";
                string xmlFullPath = Path.Combine(AppContext.BaseDirectory, xmlFileName);
                options.IncludeXmlComments(xmlFullPath);
            });
            services.AddSwaggerGenNewtonsoftSupport();
        }

        private void AddServices(IServiceCollection services)
        {

            // Factory singletons are built on first resolve and then reused, so all consumers
            // share one GPIO controller.
            services.AddSingleton(p =>
            {
                return new System.Device.Gpio.GpioController(new System.Device.Gpio.Drivers.RaspberryPi3Driver());
            });
            services.AddSingleton(p =>
            {
                var settings = p.GetService<IOptions<DeviceSettings>>();
                // Initialises the RaspberryIO library with the WiringPi bootstrap before creating
                // the ADS1115 with the configured address and gain.
                Unosquare.RaspberryIO.Pi.Init<Unosquare.WiringPi.BootstrapWiringPi>();
                var ads1115 = new Unosquare.RaspberryIO.Peripherals.ADS1115(settings.Value.Ads1115Settings.DeviceAddress)
                {
                    Gain = settings.Value.Ads1115Settings.Gain
                };
                return ads1115;
            });
            services.AddSingleton(p =>
            {
                var settings = p.GetService<IOptions<DeviceSettings>>();
                // Opens one I2C device on the configured bus and address, shared by every
                // consumer.
                var i2cConnectionSettings = new System.Device.I2c.I2cConnectionSettings(settings.Value.Mcp4725Settings.BusId, settings.Value.Mcp4725Settings.DeviceAddress);
                return System.Device.I2c.I2cDevice.Create(i2cConnectionSettings);
            });

            // Device services and the scheduler are singletons, so their state persists across
            // requests. The step calculator and operation models are transient, so each resolve
            // creates a new instance.
            services.AddSingleton<IAds1115Device, Ads1115Device>();
            services.AddSingleton<IMcp4725Device, Mcp4725Device>();
            services.AddSingleton<ISpiDevice, SpiDevice>();
            services.AddSingleton<ITdcs, Tdcs>();
            services.AddSingleton<ITacs, Tacs>();
            services.AddSingleton<NetCoreAudio.Interfaces.IPlayer, NetCoreAudio.Player>();
            services.AddSingleton<IMediaPlayer, MediaPlayer>();
            services.AddSingleton<ITaskSchedular, TaskSchedular>();
            services.AddTransient<IStepCalculator, StepCalculator>();
            services.AddTransient<ITdcsOperationModel, TdcsOperationModel>();
            services.AddTransient<ITacsOperationModel, TacsOperationModel>();
        }

        private void AddSettings(IServiceCollection services, IConfiguration configuration)
        {
            // Binds the DeviceSettings section to IOptions<DeviceSettings>, which both the
            // hardware factories and the controller read.
            services.Configure<DeviceSettings>(Configuration.GetSection("DeviceSettings"));
        }
        public void Configure(IApplicationBuilder app, IWebHostEnvironment env)
        {
            if (env.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
            }

            app.UseRouting();
            // CORS allows any origin, method and header; access control rests on the key check
            // below.
            app.UseCors(x => x
                        .AllowAnyOrigin()
                        .AllowAnyMethod()
                        .AllowAnyHeader());
            // The device endpoints answer only a caller that sends the configured key in the ApiKey header.
            var apiKey = app.ApplicationServices.GetRequiredService<IOptions<DeviceSettings>>().Value.ClientSettings?.ApiKey;
            // Registered after routing and before endpoints, so it runs ahead of every controller
            // action.
            app.Use(async (context, next) =>
            {
                // The key is read once at startup. If the configured key is missing or empty,
                // every /api request gets 401. Otherwise the header bytes must equal the key
                // bytes, compared in constant time. Paths outside /api, such as /health and the
                // documentation, pass through untouched.
                if (context.Request.Path.StartsWithSegments("/api") && (string.IsNullOrEmpty(apiKey) ||
                    !CryptographicOperations.FixedTimeEquals(Encoding.UTF8.GetBytes(context.Request.Headers["ApiKey"].ToString()), Encoding.UTF8.GetBytes(apiKey))))
                {
                    context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                    return;
                }
                await next();
            });
            app.UseAuthorization();
            app.UseEndpoints(endpoints =>
            {
                endpoints.MapControllers();
                endpoints.MapHealthChecks("/health");
            });
            app.UseSwagger();
            app.UseSwaggerUI(options =>
            {
                options.SwaggerEndpoint("/swagger/v2/swagger.json", "GalmeRia.Driver.WebApi");
            });
        }
    }
}
