/*
 * Runs a stored procedure that returns counter rows for personnel and fills each row's department,
 * station, counter type and location from entity sets. The query task is built first and handed to
 * getEntityKeyValuePairAsync with a per-item callback. When isRef is true, the callback loads the
 * full key-bearing lists of all four sets and matches in memory. Otherwise it looks up each entity
 * by key and attaches it with its children trimmed.
 */
using Velviria.Libs.Data;
using Velviria.Models.Entities.Solratix;
using Velviria.Projects.Solratix.Data.Dtos;
using Microsoft.EntityFrameworkCore;

namespace Velviria.Projects.Solratix.Data.Repository.Contracts
{
	public partial class SolratixRepo : ISolratixRepo
	{
		public async Task<IEnumerable<PersonelCounterDto>> counterFind(CounterFindRequest req)
		{
			// The list task is not awaited here; both branches pass it on to
			// getEntityKeyValuePairAsync.
			var q = conn.query("[Führungszentrum].[dbo].[CounterFind]", new { req.personelCode, req.fromDate, req.toDate, req.departmentId,req.counterType }).sp().toListAsync<PersonelCounterDto>();
			if (req.isRef is true)
			{
				return await q.getEntityKeyValuePairAsync(
					async item =>
					{
						// All four list queries are started before the first await, and the
						// callback creates them again each time it runs.
						var qdeps = repo.entitySet<DepartmentEntity>().queryFind(x => x.guid).whereNotNull().build().toListAsync();
						var qstations = repo.entitySet<StationEntity>().queryFind(x => x.guid).whereNotNull().build().toListAsync();
						var qcounterTypes = repo.entitySet<CounterTypeEntity>().queryFind(x => x.guid).whereNotNull().build().toListAsync();
						var qlocation = repo.entitySet<LocationEntity>().queryFind(x => x.guid).whereNotNull().build().toListAsync();
						var deps = await qdeps;
						var stations = await qstations;
						var counterTypes = await qcounterTypes;
						var location = await qlocation;
						// If the key is null, the list is empty or nothing matches,
						// item.Department keeps whatever value it already had.
						if (item.departmentId is not null && deps.Count>0)
						{
							var Department = deps.Where(x => x is not null && x.guid == item.departmentId).FirstOrDefault();
							if(Department!=null)
								item.Department = Department!;
						}
						if (item.stationId is not null && stations.Count > 0)
						{
							var Station = stations.Where(x => x is not null && x.guid == item.stationId).FirstOrDefault();
							if(Station!=null)
								item.Station = Station;
						}
						if (item.counterTypeID is not null && counterTypes.Count > 0)
						{
							// Counter types are matched on id, while the other three entities are
							// matched on guid.
							var CounterType = counterTypes.Where(x => x is not null && x.id == item.counterTypeID).FirstOrDefault();
							if( CounterType != null )
								item.CounterType = CounterType;
						}
						if (item.locationId is not null && location.Count > 0)
						{
							var Location = location.Where(x => x is not null && x.guid == item.locationId).FirstOrDefault();
							if (Location != null)
								item.Location = Location;
						}
					});
			}
			else
			{
				return await q.getEntityKeyValuePairAsync(
					item =>
					{
						// The callback is synchronous, so .Result blocks until each lookup
						// finishes.
						var _item = repo.entitySet<DepartmentEntity>().queryFind(x => x.guid == item.departmentId).build().firstOrDefaultAsync().Result;
						// An entity found with null Children is not attached at all.
						if (_item is not null && _item.Children is not null)
						{
							item.Department = _item;
							// Clearing each child's Parent and Children leaves one level of
							// children with no link back to the attached entity.
							foreach (var i in _item.Children)
							{
								i.Parent = null;
								i.Children = null!;
							}
						}
						var _item1 = repo.entitySet<StationEntity>().queryFind(x => x.guid == item.stationId).build().firstOrDefaultAsync().Result;
						if (_item1 is not null && _item1.Children is not null)
						{
							item.Station = _item1;
							foreach (var i in _item1.Children)
							{
								i.Parent = null;
								i.Children = null!;
							}
						}
						var _item2 = repo.entitySet<LocationEntity>().queryFind(x => x.guid == item.locationId).build().firstOrDefaultAsync().Result;
						if (_item2 is not null && _item2.Children is not null)
						{
							item.Location = _item2;
							foreach (var i in _item2.Children)
							{
								i.Parent = null;
								i.Children = null!;
							}
						}
						var _item3 = repo.entitySet<CounterTypeEntity>().queryFind(x => x.id == item.counterTypeID).build().firstOrDefaultAsync().Result;
						if (_item3 is not null && _item3.Children is not null)
						{
							item.CounterType = _item3;
							foreach (var i in _item3.Children)
							{
								i.Parent = null;
								i.Children = null!;
							}
						}
					});
			}
		}
	}
}
