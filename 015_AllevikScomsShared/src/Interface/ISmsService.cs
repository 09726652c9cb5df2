/*
 * Sends one message to a list of numbers, reads the SMS report one page at a time, and checks SMS
 * credit.
 */
using Allevik.Scoms.Shared.Dtos;
using System.Collections.Generic;

namespace Allevik.Scoms.Shared.Interface
{
    public interface ISmsService
    {
        Task<SmsResponseDto> SendSmsAsync(List<string> numberList, string message);
        Task<SmsReportDto> GetSmsReportAsync(int page);
        Task<CreditDetailDto> SmsCreditCheckAsync();
    }
}
