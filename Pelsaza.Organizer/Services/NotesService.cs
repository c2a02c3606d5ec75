/*
 * Saves a note to the server through one of two endpoints. A note tied to a call-log entry is
 * posted as an event carrying the call details; any other note is posted as a plain note linked to
 * its client and offer. Both paths build a DTO and pass it to PostNote, which turns a null
 * response into an exception.
 */
using Pelsaza.Organizer.Domains.Infrastructure;
using Pelsaza.Organizer.Domains;
using Pelsaza.Organizer.Models;
using Pelsaza.Organizer.Models.Dto;
using Pelsaza.Organizer.WebService;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Pelsaza.Organizer.Services
{
  public class NotesService : BaseHttpService, INotesService
  {
    public NotesService(IConfigurationService configurationManager, IHttpClientService httpClientService, string token) : base(configurationManager, httpClientService, token)
    {
    }

    public async Task SaveAsync(Note note)
    {
      // A call-log entry takes priority, so the event path is used even when RealEstate is set,
      // and the plain-note path is skipped.
      if (note.CallLogItem != null)
      {
        await SaveEvent(note);
        return;
      }
      await SaveNote(note);
    }

    private async Task SaveNote(Note note)
    {
      var endpoint = ConfigurationManager.Endpoints.SaveNote;
      var requestUri = BaseAddress + endpoint;

      // Unlike SaveEvent, this step reads RealEstate and its Client without null checks, so a
      // plain note needs both to be set.
      var noteDto = new NoteDto
      {
        Description = note.Description,
        Client = new ClientDto
        {
          Id = note.RealEstate.Client.Id
        },
        Offer = new OfferDto
        {
          Id = note.RealEstate.Id
        }
      };

      await PostNote(requestUri, noteDto);
    }

    private async Task SaveEvent(Note note)
    {
      var endpoint = ConfigurationManager.Endpoints.SaveEvent;
      var requestUri = BaseAddress + endpoint;

      // RealEstate and its Client may be null here, in which case the event is posted with null
      // ids.
      var eventDto = new EventDto
      {
        Description = note.Description,
        Client = new ClientDto
        {
          Id = note.RealEstate?.Client?.Id
        },
        Offer = new OfferDto
        {
          Id = note.RealEstate?.Id
        },
        CallType = note.CallLogItem.CallType,
        Date = note.CallLogItem.Date,
        DisplayName = note.CallLogItem.DisplayName,
        Duration = note.CallLogItem.Duration,
        Phone = note.CallLogItem.Phone
      };

      await PostNote(requestUri, eventDto);
    }

    /// <summary>
    /// A failed request gives no id, and the note is not saved.
    /// </summary>
    private async Task PostNote(string requestUri, object noteDto)
    {
      // The response is read as a string id. Null covers timeouts, 401s, failed status codes, and
      // empty or unparsable bodies alike.
      if (await HttpClientService.MakeRequestAsync<string>(HttpMethod.Post, requestUri, noteDto) == null)
      {
        throw new InvalidOperationException("The note was not saved.");
      }
    }
  }
}
