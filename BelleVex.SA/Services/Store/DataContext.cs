/*
 * Provides the Entity Framework Core context over a SQLite file, with one set per entity type. The
 * first instance created in the process initializes the SQLite native provider and applies pending
 * migrations, and a static flag lets later instances skip that work. OnConfiguring picks the
 * database path and records whether the file was missing. DetachAllEntities lets a long-lived
 * context drop everything it tracks.
 */
using System.IO;
using System.Linq;
using BelleVex.SA.Common.Entities;
using Microsoft.EntityFrameworkCore;
using Xamarin.Essentials;

namespace BelleVex.SA.Services.Store
{
    public class DataContext : DbContext
    {
        /// <summary>
        /// Static, so migration runs once per process rather than once per context.
        /// </summary>
        private static bool _initialized;
        private bool _byMigration;

        /// <summary>
        /// Set true when OnConfiguring finds no database file in app data, so callers can tell that
        /// the following migration created a fresh store.
        /// </summary>
        public static bool WasRecreated { get; private set; }

        public DbSet<ValueList> ValueLists { get; set; }
        public DbSet<Customer> Customers { get; set; }
        public DbSet<Staff> Staffs { get; set; }
        public DbSet<Activity> Activitys { get; set; }
        public DbSet<TimeRecording> TimeRecordings { get; set; }
        public DbSet<TimeRecordingTicketItem> TimeRecordingTicketItems { get; set; }
        public DbSet<TimeRecordingTimeItem> TimeRecordingTimeItems { get; set; }
        public DbSet<ExternalDocument> ExternalDocuments { get; set; }
        public DbSet<Date> Dates { get; set; }
        public DbSet<TicketFeedback> TicketFeedbacks { get; set; }
        public DbSet<TicketLevel> TicketLevels { get; set; }
        public DbSet<SkiRace> SkiRaces { get; set; }
        public DbSet<SkiRaceAttendee> SkiRaceAttendees { get; set; }
        public DbSet<Ticket> Tickets { get; set; }
        public DbSet<GroupAssignment> GroupAssignments { get; set; }
        public DbSet<UserRequest> UserRequests { get; set; }
        public DbSet<Disposition> Dispositions { get; set; }
        public DbSet<TeamNotification> TeamNotifications { get; set; }

        public DataContext()
        {
            // When _byMigration is set, the database is deleted instead of migrated, and
            // OnConfiguring uses the bare relative file name.
            if (_byMigration)
            {
                Database.EnsureDeleted();
                _initialized = true;
            }
            else if (!_initialized)
            {
                // Batteries_V2.Init loads the native SQLite provider, which has to happen before
                // Migrate opens the file.
                SQLitePCL.Batteries_V2.Init();
                Database.Migrate();
                _initialized = true;
            }
        }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            base.OnConfiguring(optionsBuilder);

            string path;
            if (_byMigration)
            {
                path = "HGIv2.db3";
            }
            else
            {
                optionsBuilder.EnableSensitiveDataLogging();
                path = Path.Combine(FileSystem.AppDataDirectory, "HGIv2.db3");
                if (!File.Exists(path))
                {
                    WasRecreated = true;
                }
            }

            optionsBuilder.UseSqlite("Filename=" + path);
        }

        public void DetachAllEntities()
        {
            // ToList copies the entries first, so the loop does not enumerate the tracker while it
            // changes entry states.
            var changedEntriesCopy = this.ChangeTracker.Entries()
                .Where(e => e.State == EntityState.Added ||
                            e.State == EntityState.Modified ||
                            e.State == EntityState.Deleted ||
                            e.State == EntityState.Unchanged)
                .ToList();

            foreach (var entry in changedEntriesCopy)
                entry.State = EntityState.Detached;
        }
    }
}
